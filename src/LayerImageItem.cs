/*
 * One colorable region of the picture, holding the region mesh, the symbol whose key it must match
 * and an optional number label. AssetImage.Init sets AssetImagePtr and Index and calls Initialize,
 * which borrows the symbol's shared material. LayerSymbolItem later drives highlight, zoom and
 * number display through SetHighlighted, SetZoom and ShowNumber. On TryColor, a matching or forced
 * tap plays a reveal animation and deactivates the region, while any other tap records the wrong
 * symbol and tints the mesh's vertex colors.
 */
using System;
using UnityEngine;
using UnityEngine.Rendering;
using System.Threading.Tasks;

public class LayerImageItem : MonoBehaviour
{
    private static Color WHITE_COLOR = Color.white;

    [SerializeField] 
    private MeshFilter _meshFilter;

    [SerializeField]
    private MeshCollider _colliderMeshFilter;

    [SerializeField] 
    private MeshRenderer _meshRenderer;



    [SerializeField] 
    private LayerSymbolItem _symbolItem;

    [SerializeField] 
    private MeshRenderer _numberRenderer;



    private Material m_createMaterial;
    private NumbersModel.NumberModel m_numberModel;
    private LayerSymbolItem m_wrongSymbol;

    [SerializeField]
    private Material m_numberMaterial;
    /// <summary>
    /// Stays -1 until the number label is created; after that it holds a tenth of the mesh
    /// diagonal, the threshold SetZoom fades against.
    /// </summary>
    private float m_size = -1.0f;

    public bool IsComplete { get; set; }

    public int Index { get; set; }

    public AssetImage AssetImagePtr { get; set; }



    public string WrongKey
    {
        get { return m_wrongSymbol != null ? m_wrongSymbol.Key : string.Empty; }
    }

    public string Key
    {
        get { return _symbolItem.Key; }
    }



    public void SetMesh(Mesh mesh)
    {
        _meshFilter.mesh = mesh;
    }

    public void SetSymbolItem(LayerSymbolItem symbol)
    {
        _symbolItem = symbol;
    }

    public Vector3 GetSize()
    {
        if (_meshFilter != null && _meshFilter.sharedMesh != null)
        {
            return _meshFilter.sharedMesh.bounds.size;
        }
        return Vector3.one;
    }

    public Vector3 GetCenter()
    {
        return transform.position;
    }

    public void Initialize()
    {
        // Clearing first means SetMaterial finds no previous material, so nothing is copied onto
        // the symbol's shared material.
        _meshRenderer.sharedMaterial = null;
        // Squared half-diagonal of the mesh, e.g. extents (3, 4, 0) give 25; the MaxSize setter
        // keeps only the largest value across the symbol's regions.
        _symbolItem.MaxSize = _meshFilter.sharedMesh.bounds.extents.sqrMagnitude;
        SetMaterial(_symbolItem.GetMaterial(this), true);
        // The material is shared by every region of this symbol, so this dims all of them.
        _meshRenderer.sharedMaterial.SetColor("_Color", GameConfig.Instance.DisabledColor);
    }

    public void SetMaterial(Material material, bool copyColor = true)
    {
        // Texture, scale and optionally color and opacity are carried from the old material to the
        // new one, so swapping to the reveal material keeps the region's look; outside play mode,
        // or with no textured old material, only the swap happens.
        Material tempMat = _meshRenderer.sharedMaterial;
        _meshRenderer.sharedMaterial = material;
        
        if (!Application.isPlaying)
        {
            return;
        }

        if (tempMat == null || tempMat.mainTexture == null)
        {
            return;
        }

        material.SetTexture("_MainTex", tempMat.mainTexture);

        if (copyColor)
        {
            material.SetColor("_Color", tempMat.GetColor("_Color"));
            material.SetFloat("_Opacity", tempMat.GetFloat("_Opacity"));
        }

        material.mainTextureScale = tempMat.mainTextureScale;
    }

    public void CreateCollider(Mesh mesh)
    {
        if (_colliderMeshFilter == null)
        {
            _colliderMeshFilter = gameObject.GetComponent<MeshCollider>();
            if (_colliderMeshFilter == null)
            {
                _colliderMeshFilter = gameObject.AddComponent<MeshCollider>();
            }
        }
        _colliderMeshFilter.sharedMesh = mesh;
    }

    public void SetLayer(GameEnums.Layers layer)
    {
        gameObject.layer = GameConfig.Instance.GetLayer(layer);
    }

    public async Task TryColor(Vector2 position,
                               LayerSymbolItem selectedSymbol = null,
                               bool isForce = false)
    {
        // Parsed as (match) || isForce, so a forced call completes the region even without a
        // symbol.
        if (selectedSymbol != null && selectedSymbol.Key == Key || isForce)
        {
            IsComplete = true;
        }

        if (selectedSymbol != null && selectedSymbol.Key == Key || isForce)
        {
            HideNumber();
            if (!isForce && _meshFilter != null && _meshFilter.sharedMesh != null)
            {
                Bounds bounds = _meshFilter.sharedMesh.bounds;
                Vector3 sizeBounds = bounds.size;
                // The reveal radius grows from 0.25 to the mesh's 2D diagonal at diagonal /
                // AddvanceHiddingSpeed units per second, so duration stays near
                // AddvanceHiddingSpeed seconds whatever the size; e.g. diagonal 10 and setting 2
                // give 5 units per second and about 1.95 s. Forced coloring skips this and hides
                // at once.
                float maxSize = Mathf.Sqrt(sizeBounds.x * sizeBounds.x + sizeBounds.y * sizeBounds.y);
                float speed = maxSize / GameConfig.Instance.AddvanceHiddingSpeed;

                // Made once per region and reused; _ClickPos receives the tap position for the
                // reveal.
                if (m_createMaterial == null)
                {
                    m_createMaterial = new Material(GameConfig.Instance.HiddingEffectMaterial); 
                }
                m_createMaterial.SetVector("_ClickPos", position);
                SetMaterial(m_createMaterial);
                float current = 0.25f;
                while (current < maxSize)
                {
                    _meshRenderer.sharedMaterial.SetFloat("_Radius", current);
                    current += Time.deltaTime * speed;
                    await new WaitForEndOfFrame();
                }
            }
        
            gameObject.SetActive(false);
        }
        else
        {
            // A null symbol without isForce clears m_wrongSymbol, and SetWrongColor then returns
            // without changing the mesh.
            m_wrongSymbol = selectedSymbol;
            SetWrongColor();
        }
        
    }

    public void Show(bool full = false)
    {
        gameObject.SetActive(true);
        if (_numberRenderer != null)
        {
            _numberRenderer.enabled = true;
        }
    }

    public void Hide()
    {
        gameObject.SetActive(false);
    }

    public void HideNumber()
    {
        if (_numberRenderer != null)
        {
            _numberRenderer.enabled = false;
        }
    }

    public void ShowNumber(Mesh mesh = null)
    {
        if (_numberRenderer == null)
        {
            CreateNumberMeshRenderer();
        }

        if (mesh != null)
        {
            MeshFilter meshFilter = _numberRenderer.GetComponent<MeshFilter>();
            meshFilter.sharedMesh = mesh;
        }
        _numberRenderer.enabled = true;
    }

    public void ResetWrongColor()
    {
        // Writes into the shared mesh, so every renderer using this mesh sees the change. A mesh
        // without vertex colors gets one entry per vertex, and all entries become white with zero
        // alpha.
        Color[] colors = _meshFilter.sharedMesh.colors;
        if (colors.Length == 0)
        {
            colors = new Color[_meshFilter.sharedMesh.vertexCount];
        }

        for (int i = 0; i < colors.Length; i++)
        {
            colors[i] = WHITE_COLOR;
            colors[i].a = 0.0f;
        }
        
        _meshFilter.sharedMesh.colors = colors;
    }

    public void SetWrongColor()
    {
        if (m_wrongSymbol == null)
        {
            return;
        }

        Color[] colors = _meshFilter.sharedMesh.colors;
        if (colors.Length == 0)
        {
            colors = new Color[_meshFilter.sharedMesh.vertexCount];
        }

        for (int i = 0; i < colors.Length; i++)
        {
            // Only RGB carries the wrong symbol's color; alpha stays zero, as in ResetWrongColor.
            colors[i] = m_wrongSymbol.Color;
            colors[i].a = 0.0f;
        }
        
        _meshFilter.sharedMesh.colors = colors;
    }

    public void SetZoom(float zoom)
    {
        // The mapping sends zoom 0 to 0 and zoom 1 to about 1.06, i.e. (e² − 1) / 6. _Transparency
        // is 1 below m_size and 0 above m_size × 1.01, so m_size 0.8 switches between 0.8 and
        // 0.808.
        zoom = (Mathf.Exp(2.0f * zoom) - 1) / 6.0f;
        m_numberMaterial.SetFloat("_Transparency", 1.0f - Mathf.Clamp01(Mathf.InverseLerp(m_size, m_size * 1.01f, zoom)));
    }

    public void SetHighlighted(bool isHighlighted)
    {
        if (m_numberMaterial != null)
        {
            m_numberMaterial.SetFloat("_IsHover", isHighlighted ? 1 : 0);
        }
        if (m_numberMaterial != null)
        {
            m_numberMaterial.mainTexture = isHighlighted ? GameConfig.Instance.HoverNumbers : GameConfig.Instance.NormalNumbers;
        }
    }

    private void OnDestroy()
    {
        // Each region made its own number material, so it goes with the region.
        if (m_numberMaterial != null) Destroy(m_numberMaterial);
    }

    private void CreateNumberMeshRenderer()
    {
        // Needs AssetImagePtr, its NumberModelPtr and Index set first, as AssetImage.Init does;
        // Index selects this region's entry in Numbers, whose position and scale (times 0.7) place
        // the label locally.
        _numberRenderer = Instantiate(GameConfig.Instance.NumberMeshRenderer, transform);
        m_numberModel = AssetImagePtr.NumberModelPtr.Numbers[Index];
        _numberRenderer.transform.localPosition = new Vector2(m_numberModel.PositionX, m_numberModel.PositionY);
        _numberRenderer.transform.localScale = new Vector2(m_numberModel.Scale, m_numberModel.Scale) * 0.7f;

        // Each region gets its own copy so highlight and fade can differ between regions;
        // OnDestroy releases it.
        m_numberMaterial = new Material(GameConfig.Instance.NumberMaterial);
        m_numberMaterial.SetFloat("_IsHover", 0);
        m_numberMaterial.mainTexture = GameConfig.Instance.NormalNumbers;
        _numberRenderer.sharedMaterial = m_numberMaterial;
        m_size = _meshFilter.sharedMesh.bounds.size.magnitude / 10.0f;
    }
}
