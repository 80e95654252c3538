/*
 * Builds a coloring picture from its child regions and tracks how far the player has filled it.
 * Init links each LayerImageItem to this object, and each region then fetches its symbol's shared
 * material. Init then recolors the outline renderers, measures the picture's bounds, drops symbols
 * that never got a material, orders the rest by size and numbers everything. After a region is
 * colored, OnUseSymbol reports per-symbol progress and fires the end events, and
 * ActivateNextSymbol picks the symbol to offer next. NumberModelPtr must be set before Init,
 * because showing numbers reads it by region index.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Lean.Touch;
using UnityEngine;
using SVGImporter;

public class AssetImage : MonoBehaviour
{
    public event Action OnEnded;
    public event Action<LayerSymbolItem> OnSymbolEnded;
    public event Action<LayerSymbolItem, float> OnSymbolProgressChanged;
    public event Action<LayerSymbolItem> OnSymbolSelected;

    public int MaxLayerNumber { get; private set; }



    private bool m_isSymbolUsed;
    private bool m_updateImage;
    private bool m_restartImage;
    /// <summary>
    /// Set once the last region is filled; it stops OnEnded from firing twice and short-circuits
    /// CheckGlobalProgress.
    /// </summary>
    private bool m_isComplete;

    [SerializeField] 
    private List<LayerImageItem> _images = new List<LayerImageItem>();

    [SerializeField] 
    private List<LayerSymbolItem> _generateSymbols = new List<LayerSymbolItem>();

    private Vector2 m_topLeftCorner = Vector2.zero;
    private Vector2 m_bottomRightCorner = Vector2.zero;

    private Vector2 m_center = Vector2.zero;


    public NumbersModel NumberModelPtr { get; set; }

    public Vector2 TopLeftCorner
    {
        get { return m_topLeftCorner; }
    }

    public Vector2 BottomRightCorner
    {
        get { return m_bottomRightCorner; }
    }

    public Vector2 Center
    {
        get { return m_center; }
    }

    #region INIT

    public void AddSymbol(LayerSymbolItem item)
    {
        _generateSymbols.Add(item);
    }

    public List<LayerImageItem> GetImages()
    {
        return _images;
    }

    public List<LayerSymbolItem> GetSymbols()
    {
        return _generateSymbols;
    }

    public void Init()
    {
        LayerImageItem[] layerItems = gameObject.GetComponentsInChildren<LayerImageItem>();
        foreach (LayerImageItem item in layerItems)
        {
            item.AssetImagePtr = this;
            // Compresses depth a thousandfold, so z = 5 becomes 0.005, while keeping the stacking
            // order.
            item.transform.position = new Vector3(item.transform.position.x, 
                                                  item.transform.position.y, 
                                                  item.transform.position.z * 0.001f);
            _images.Add(item);
            item.Initialize();
        }

        // Corners start at opposite extremes so the first measured bounds replace them; if no
        // renderer qualifies they stay at ±int.MaxValue and the center comes out as zero.
        m_topLeftCorner.x = int.MaxValue;
        m_topLeftCorner.y = -int.MaxValue;

        m_bottomRightCorner.x = -int.MaxValue;
        m_bottomRightCorner.y = int.MaxValue;

        SVGRenderer[] renderers = gameObject.GetComponentsInChildren<SVGRenderer>();

        foreach (SVGRenderer svgRenderer in renderers)
        {
            svgRenderer.transform.position = new Vector3(
                                             svgRenderer.transform.position.x,
                                             svgRenderer.transform.position.y,
                                             svgRenderer.transform.position.z * 0.001f);

            // Only renderers at or below z = 0 after scaling are whitened, given the border tint
            // and counted in the bounds.
            if (svgRenderer.transform.position.z > 0)
            {
                continue;
            }

            for (int i = 0; i < svgRenderer.vectorGraphics.layers.Length; i++)
            {
                for (int j = 0; j < svgRenderer.vectorGraphics.layers[i].shapes.Length; j++)
                {
                    svgRenderer.vectorGraphics.layers[i].shapes[j].fill.color = WhiteColor;
                }
            }
            svgRenderer.color = GameConfig.Instance.BorderColor;
            svgRenderer.UpdateRenderer();

            Bounds bounds = svgRenderer.meshFilter.sharedMesh.bounds;
            m_topLeftCorner.x = Mathf.Min(m_topLeftCorner.x, bounds.min.x);
            m_topLeftCorner.y = Mathf.Max(m_topLeftCorner.y, bounds.max.y);

            m_bottomRightCorner.x = Mathf.Max(m_bottomRightCorner.x, bounds.max.x);
            m_bottomRightCorner.y = Mathf.Min(m_bottomRightCorner.y, bounds.min.y);
        }

        m_center = new Vector2((m_topLeftCorner.x + m_bottomRightCorner.x) / 2.0f, (m_topLeftCorner.y + m_bottomRightCorner.y) / 2.0f);

        // Materials are created when regions call GetMaterial during the first loop, so this
        // filter must run after it; a symbol no region used is removed and its component
        // destroyed. ToList copies the matches so the list can be edited inside the loop.
        foreach (LayerSymbolItem item in _generateSymbols.Where(s => !s.HasMaterial()).ToList())
        {
            _generateSymbols.Remove(item);
            Destroy(item);
        }

        // Largest symbols come first; the Index assigned here picks each symbol's number mesh and
        // sets the order GetNextSymbol offers.
        _generateSymbols = _generateSymbols.OrderByDescending(s => s.MaxSize).ToList();
        for (int i = 0; i < _generateSymbols.Count; i++)
        {
            _generateSymbols[i].Index = i;
        }

        for (int i = 0; i < _images.Count; i++)
        {
            _images[i].Index = i;
        }

        // Must follow both index loops, because showing numbers reads the symbol Index for the
        // mesh and the region Index into NumberModelPtr.Numbers.
        for (int i = 0; i < _generateSymbols.Count; i++)
        {
             _generateSymbols[i].EnableNumbers();
        }

        MaxLayerNumber = _images.Count + 11;
    }

    #endregion INIT

    public bool CheckGlobalProgress()
    {
        if (m_isComplete)
        {
            return true;
        }

        float progress = _images.FindAll(i => i.IsComplete).Count / (float)_images.Count;
        if (progress >= 1.0f)
        {
            return true;
        }

        return false;
    }

    public void OnUseSymbol(LayerSymbolItem symbolItem)
    {
        List<LayerImageItem> currentImageItems = _images.FindAll(i => i.Key == symbolItem.Key);
        if (currentImageItems.Count <= 0)
        {
            return;
        }

        float progress = currentImageItems.FindAll(i => i.IsComplete).Count / (float)currentImageItems.Count;
        // This is evaluated before m_isComplete is set, so filling the last region of the last
        // symbol fires OnSymbolEnded and OnEnded once; after that, m_isComplete blocks end events
        // while progress still reports.
        bool isLevelEnd = CheckGlobalProgress();
        if (progress >= 1.0f && !m_isComplete)
        {
            if (isLevelEnd)
            {
                m_isComplete = true;
                OnSymbolEnded.SafeInvoke(symbolItem);
                OnEnded.SafeInvoke();
            }
            else
            {
                OnSymbolEnded.SafeInvoke(symbolItem);
            }
        }

        OnSymbolProgressChanged.SafeInvoke(symbolItem, progress);
    }

    public void ActivateNextSymbol(LayerSymbolItem symbol = null)
    {
        LayerSymbolItem nextSymbol = GetNextSymbol(symbol);
        if (nextSymbol != null)
        {
            OnSymbolSelected.SafeInvoke(nextSymbol);
        }
    }

    private LayerSymbolItem GetNextSymbol(LayerSymbolItem symbol = null)
    {
        // The list is built before the passed symbol is marked complete, so it still holds it.
        // With incomplete [A, B, C] and symbol C, (2 + 1) % 3 = 0 returns A, and a sole incomplete
        // symbol is returned again. A symbol that is already complete or not in the list yields
        // null, so ActivateNextSymbol raises nothing.
        List<LayerSymbolItem> incompleteSymbols = _generateSymbols.Where(i => !i.IsComplete).ToList();
        if (symbol == null)
        {
            if (incompleteSymbols.Any())
            {
                return incompleteSymbols.First();
            }
        }
        else if (incompleteSymbols.Contains(symbol))
        {
            symbol.IsComplete = true;
            int indexOf = incompleteSymbols.IndexOf(symbol);
            LayerSymbolItem nextSymbol = incompleteSymbols[(indexOf + 1) % incompleteSymbols.Count];
            return nextSymbol;
        }
        return null;
    }

    private static readonly UnityEngine.Color WhiteColor = Color.white;
    private static readonly UnityEngine.Color BorderColor = new Color32(206, 206, 206, 255);
}
