/*
 * Builds a paged, horizontally snapping grid of symbol items with page dots. SetSymbols awaits
 * Prepare, which destroys earlier items, pages and dots and derives the cells per row and the cell
 * size from the panel width and canvas height. The list is then split into pages of up to two
 * rows, one TableLayoutGroup each. Dots are made only when there is more than one page, and they
 * follow the scroll snap's current page. Item clicks are forwarded through OnSelectedSymbol, while
 * the selection and progress setters find items by their global Index.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using System.Threading.Tasks;
using UnityEngine.UI.Extensions;

public class UISymbolsPanel : MonoBehaviour
{
    public event Action<LayerSymbolItem> OnSelectedSymbol;

    private static readonly Color PointSelected = Color.black;
    private static readonly Color PointUnselected = new Color32(203, 203, 203, 255);

    private RectTransform m_rectTransform;

    private float m_cellSize;

    private int m_rowColorsCount = -1;

    private int m_pageColorsCount = -1;

    [SerializeField] private RectTransform m_canvasRectTransform;

    [SerializeField] private HorizontalScrollSnap m_scrollSnap;

    [SerializeField] private UISymbolItem m_uiSymbolItemPrefab;

    [SerializeField] private TableLayoutGroup m_uiSymbolsPagePrefab;

    [SerializeField] private Image m_pointPrefab;

    [SerializeField] private Transform m_pointsContainer;

    [SerializeField] private ContentSizeFitter m_sizeFitter;

    private readonly List<UISymbolItem> m_symbolItems = new List<UISymbolItem>();

    private readonly List<TableLayoutGroup> m_symbolsPages = new List<TableLayoutGroup>();

    private readonly List<Image> m_points = new List<Image>();

    [SerializeField] private int m_minColorsInRow = 5;

    [SerializeField] private float m_pointsDelta = 20f;

    public int PagesCount => m_symbolsPages.Count;

    public async void SetSymbols(List<LayerSymbolItem> symbols)
    {
        await SetSymbolsCoroutine(symbols);
    }

    private async Task SetSymbolsCoroutine(List<LayerSymbolItem> symbols)
    {

        await Prepare();

        // One row when all symbols fit in a row, otherwise two: with 5 per row, 4 symbols give 5
        // and 7 symbols give 10.
        m_pageColorsCount = m_rowColorsCount * (symbols.Count <= m_rowColorsCount ? 1 : 2);

        var countPerPage = m_rowColorsCount * 2;

        // For example, 23 symbols at 10 per page give 3 pages, and the last holds 3.
        var pageCount = Mathf.CeilToInt((float) symbols.Count / countPerPage);

        for (var i = 0; i < pageCount; i++)
        {
            var itemCount = Math.Min(countPerPage, symbols.Count - i * countPerPage);

            var items = symbols.GetRange(i * countPerPage, itemCount);

            CreatePage(items);
        }

        // Panel height is one or two cells, matching the page row count above.
        RectTransformProperty.sizeDelta = new Vector2(RectTransformProperty.sizeDelta.x, m_cellSize * (symbols.Count <= m_rowColorsCount ? 1 : 2));

        // More than one page's worth of symbols means at least two pages, so only then are dots
        // built and tied to page changes.
        if(symbols.Count > m_rowColorsCount * 2)
        {
            GeneratePoints();
            m_scrollSnap.OnSelectionPageChangedEvent.AddListener(OnSelectIndex);
        }
        
        m_scrollSnap.UpdateLayout();
        m_scrollSnap.GoToScreen(0);

        await new WaitForUpdate();

        m_sizeFitter.enabled = true;
        m_sizeFitter.SetLayoutHorizontal();
    }

    private void CreatePage(List<LayerSymbolItem> symbolItems)
    {
        var page = Instantiate(m_uiSymbolsPagePrefab, m_scrollSnap._scroll_rect.content);

        page.gameObject.SetActive(true);

        page.MinimumRowHeight = m_cellSize;

        page.ColumnWidths = new float[m_rowColorsCount];

        // Every column is one cell wide, and the page height is cells times rows (1 or 2).
        for (var i = 0; i < m_rowColorsCount; i++) page.ColumnWidths[i] = m_cellSize;

        (page.transform as RectTransform).sizeDelta = new Vector2(m_rowColorsCount * m_cellSize, m_cellSize * (m_pageColorsCount / m_rowColorsCount));

        for (int i = 0, count = symbolItems.Count; i < count; i++)
        {
            var item = Instantiate(m_uiSymbolItemPrefab, page.transform);

            // Global index is the slot on this page plus earlier pages times m_pageColorsCount;
            // for example, the third item on the second page at 10 per page gets 12.
            item.SetSymbol(symbolItems[i], i + m_symbolsPages.Count * m_pageColorsCount);

            item.OnSelected += SymbolOnOnSelected;

            item.gameObject.SetActive(true);


            m_symbolItems.Add(item);
        }

        // The page is added only after its items, so the index offset above counts earlier pages
        // alone.
        m_symbolsPages.Add(page);
    }

    private void GeneratePoints()
    {
        for (int i = 0, count = m_symbolsPages.Count; i < count; i++)
        {
            var point = Instantiate(m_pointPrefab, m_pointsContainer);

            point.gameObject.SetActive(true);

            m_points.Add(point);
        }
    }

    private void SymbolOnOnSelected(LayerSymbolItem item)
    {
        OnSelectedSymbol.SafeInvoke(item);
    }

    private void OnSelectIndex(int index)
    {
        // Out-of-range pages, including any page when no dots exist, leave the dot colours
        // unchanged.
        if (index < 0 || index >= m_points.Count) return;

        for (int i = 0; i < m_points.Count; i++)
        {
            m_points[i].color = i != index ? PointUnselected : PointSelected;
        }
    }

    private RectTransform RectTransformProperty => m_rectTransform ? m_rectTransform : (m_rectTransform = transform as RectTransform);

    private IEnumerator Start()
    {
        yield break;
    }

    private void OnDestroy()
    {
        m_scrollSnap.OnSelectionPageChangedEvent.RemoveListener(OnSelectIndex);
    }

    public void SetSelectSymbol(LayerSymbolItem symbol)
    {
        // Symbols with AutoSelect off are ignored here, and only the first item with a matching
        // Index is changed.
        if (!symbol ||
            !symbol.AutoSelect ||
            m_symbolItems.Count == 0 ||
            m_symbolItems.All(item => item.Index != symbol.Index)) return;

        var symbolItem = m_symbolItems.FirstOrDefault(item => item.Index == symbol.Index);

        if (symbolItem) symbolItem.SetSelectSymbol(true);
    }

    public void SetDeselectSymbol(LayerSymbolItem symbol)
    {
        if (!symbol ||
            !symbol.AutoSelect ||
            m_symbolItems.Count == 0 ||
            m_symbolItems.All(item => item.Index != symbol.Index)) return;

        var symbolItem = m_symbolItems.FirstOrDefault(item => item.Index == symbol.Index);

        if (symbolItem) symbolItem.SetSelectSymbol(false);
    }

    public void SetProgressSymbol(LayerSymbolItem symbol, float progress)
    {
        // Unlike selection, progress is applied regardless of AutoSelect.
        if (!symbol ||
            m_symbolItems.Count == 0 ||
            m_symbolItems.All(item => item.Index != symbol.Index)) return;

        var symbolItem = m_symbolItems.FirstOrDefault(item => item.Index == symbol.Index);

        if (symbolItem) symbolItem.SetProgressSymbol(progress);
    }

    /// <summary>
    /// False before the first SetSymbols, since both counts start at -1.
    /// </summary>
    public bool IsTwoLines => m_pageColorsCount > m_rowColorsCount;

    private async Task Prepare()
    {
        foreach(var item in m_symbolItems){
            item.OnSelected -= SymbolOnOnSelected;
            Destroy(item.gameObject);
        }
        m_symbolItems.Clear();

        foreach(var page in m_symbolsPages){
            Destroy(page.gameObject);
        }
        m_symbolsPages.Clear();

        foreach(var point in m_points){
            Destroy(point.gameObject);
        }
        m_points.Clear();
        // Removed here so the re-add in SetSymbolsCoroutine never stacks duplicate listeners.
        m_scrollSnap.OnSelectionPageChangedEvent.RemoveListener(OnSelectIndex);

        var w = RectTransformProperty.rect.width;

        var h = m_canvasRectTransform.rect.height;

        var i = 10;

        // This searches downward from 10 per row for the first count whose ratio reaches 0.25,
        // then adds one. If i reaches 0 the loop stops at 1, also while the width is still 0. For
        // example, w=1080 and h=1920 stops at i=4 (0.281), so i becomes 5.
        while (true)
        {
            var res = w / i / h * 2;

            if (res >= 0.25f || i == 0)
            {
                i++;
                break;
            }

            i--;
        }

        // Floored at m_minColorsInRow; with the default of 5 and w=1080, the result is 5 per row
        // with 216-wide cells.
        m_rowColorsCount = Mathf.Max(i, m_minColorsInRow);

        m_cellSize = w / m_rowColorsCount;
    }
}
