/*
 * Renders a scene through an off-screen camera into a RenderTexture shown on a RawImage, and
 * copies the pixel rectangle between two edge markers into a Texture2D. Awake sets the singleton,
 * creates the RenderTexture, turns the camera off so it draws only on demand, hides the SVG parent
 * and tutorial image, and computes the rectangle. RenderImage turns the camera on, renders once,
 * reads that rectangle from the RenderTexture and turns the camera off again.
 */
using UnityEngine;
using UnityEngine.UI;

public class RuntimeImageSaver : MonoBehaviour
{
    public Material gradientMaterial;
    public Material solidMaterial;
    [SerializeField] private RawImage image;
    [SerializeField] private Camera renderCamera;
    [SerializeField] private RenderTexture rt;
    [SerializeField] private GameObject tutorialImage;

    [Header("Edges")]
    [SerializeField] private Transform BL;
    [SerializeField] private Transform TR;
    [Header("SVG")]
    [SerializeField] private SpriteRenderer _modelRenderer;
    [SerializeField] private MeshFilter _outlineMesh;
    [SerializeField] private Transform _parent;

    /// <summary>
    /// Временная текстура
    /// </summary>
    private Texture2D texture;

    /// <summary>
    /// Прямоугольник для рендера относительно экрана
    /// </summary>
    public Rect rect { get; private set; }

    public static RuntimeImageSaver Instance { get; private set; }

    private void Awake()
    {
        Instance = this;
        
        // Width is fixed at 1125 and height follows the screen aspect; multiplying before the
        // integer division keeps precision, e.g. 1080x2340 gives 1125*2340/1080 = 2437.
        rt = new RenderTexture(1125, 1125 * Screen.height / Screen.width, 0);
        image.texture = renderCamera.targetTexture = rt;
        renderCamera.enabled = false;
        _parent.gameObject.SetActive(false);
        tutorialImage.SetActive(false);
        InitRect();
    }

    /// <summary>
    /// The markers are projected with the camera after its target texture is set, so the rectangle
    /// is in that target's pixels; min is the midpoint minus half the size, which equals BL: BL
    /// (100,200), TR (900,1000) give center (500,600), size (800,800), origin (100,200).
    /// </summary>
    private void InitRect()
    {
        Vector3 scrBL = renderCamera.WorldToScreenPoint(BL.position);
        Vector3 scrTR = renderCamera.WorldToScreenPoint(TR.position);

        Vector3 center = scrTR / 2 + scrBL / 2;
        Vector3 size = scrTR - scrBL;
        rect = new Rect(center - size / 2, size);
    }

    /// <summary>
    /// Drops the sprite and clears the outline mesh, then asks Unity to unload assets no longer
    /// referenced.
    /// </summary>
    private void DisposeRenderers() {
        _modelRenderer.sprite = null;
        _outlineMesh.mesh.Clear();
        Resources.UnloadUnusedAssets();
    }

    /// <summary>
    /// Дебаг метод - не вызывается в процессе
    /// </summary>
    [ContextMenu("Create Current Capture")]
    private void Capture()
    {
        // Применяем рендер
        RenderImage();

        // Результат сохраняем в превью как новое изображение
        var raw = Instantiate(image, image.transform.parent);
        raw.texture = texture;
    }

    /// <summary>
    /// Рендерит изображение с камеры
    /// </summary>
    private void RenderImage()
    {
        renderCamera.enabled = true;
        renderCamera.Render();

        // Перед чтением пикселей - рендерим в нашу RenderTexture
        RenderTexture.active = rt;
        // The rectangle size is truncated to whole pixels; ReadPixels copies from the active
        // RenderTexture into the texture's origin.
        texture = new Texture2D((int)rect.size.x, (int)rect.size.y, TextureFormat.RGB24, false);
        texture.ReadPixels(rect, 0, 0);
        texture.Apply();
        renderCamera.enabled = false;
    }
}
