/*
 * Holds the game's settings as one Unity asset: debug and cheat flags, materials, number meshes
 * and textures, layout values and a list of embedded images. Init must run before anything reads
 * Instance; it registers this asset as the shared instance, and when IsRelease is set it switches
 * every test and cheat flag off and forces ads and server on. GetLayer turns a layer enum into a
 * Unity layer index through the serialized name dictionary.
 */
using System.Collections.Generic;
using UnityEngine;



    [CreateAssetMenu(fileName = "GameConfig", menuName = "Briralix/GameConfig", order = 1)]
    public class GameConfig : ScriptableObject
    {
        /// <summary>
        /// Stays null until Init runs, so reading Instance earlier yields null.
        /// </summary>
        private static GameConfig m_instance;
        public static GameConfig Instance { get { return m_instance; } }

        public bool IsRelease;
        public bool IsLogInFile = false;

        public bool CheatPremium = false;
        public bool CheatColoring = false;
        public bool TestEvents = false;
        public bool TestAdsUrl = false;
        public bool ReplayFunction = false;
        public bool ForceNotificationSend = false;
        public bool ClearCashInMore = false;

        public bool SimpleDebug = false;
        public bool TestServer = false;

        public bool IsTestImages = false;

        [Header("Materials")]
        public Material ImageDefaultMaterial;
        public Material HiddingEffectMaterial;

        [Header("Symbols")]
        public Mesh[] NumberMeshes;
        public MeshRenderer NumberMeshRenderer;
        public Material NumberMaterial;
        public Texture TransparentTexture;
        public Texture2D NormalNumbers;
        public Texture2D HoverNumbers;

        public GameDictionaries.LayersDictionary Layers;

        [Header("Settings")]
        public float AddvanceHiddingSpeed = 0.1f;
        public Vector2 AssetImagePosition = new Vector2(0.0f, 20.0f);
    public bool AdsEnable = true;
        public bool ServerEnable = true;



        [Header("Layouts")]
        public Vector2 MinMaxMaterialZoom = new Vector2(15.0f, 80.0f);

    public Color EnabledColor = Color.gray;
        public Color DisabledColor = Color.white;
        public Color BorderColor = Color.black;

        public Vector2 UISymbolEnabledSize = new Vector2(1.2f, 1.2f);
        public Vector2 UISymbolDisabledSize = new Vector2(1.0f, 1.0f);

        public Rect FullscreenImageRect = Rect.zero;
        public Rect NoFullscreenImageRect = Rect.zero;

        [Header("Embed Images")]
        public List<EmbedImageInfo> EmbedIds = new List<EmbedImageInfo>();

        /// <summary>
        /// A second call on another asset replaces the shared instance with that asset.
        /// </summary>
        public void Init()
        {
            m_instance = this;

            // The release overrides run after the inspector values load, so a release build
            // ignores whatever test flags were left ticked.
            if (IsRelease)
            {
                IsLogInFile = false;

                AdsEnable = true;
                CheatPremium = false;
                CheatColoring = false;
                TestEvents = false;
                TestAdsUrl = false;
                ReplayFunction = false;
                ForceNotificationSend = false;
                ClearCashInMore = false;

                SimpleDebug = false;
                ServerEnable = true;
                TestServer = false;

                IsTestImages = false;
            }
        }

        /// <summary>
        /// LayerMask.NameToLayer returns -1 when the mapped name is not a layer defined in the
        /// project.
        /// </summary>
        public int GetLayer(GameEnums.Layers layer)
        {
            return LayerMask.NameToLayer(Layers[layer]);
        }
    }
