using System;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

/// <summary>
/// One swatch button of the symbols panel: its colour and number; a tap selects its swatch.
/// </summary>
public class UISymbolItem : MonoBehaviour, IPointerClickHandler
{
    public event Action<LayerSymbolItem> OnSelected;

    [SerializeField] private Image m_color;
    [SerializeField] private Text m_number;
    [SerializeField] private GameObject m_done;

    private LayerSymbolItem m_symbol;

    public int Index { get; private set; }

    /// <summary>
    /// A swatch shown here is selected and deselected on the panel with it.
    /// </summary>
    public void SetSymbol(LayerSymbolItem symbol, int index)
    {
        m_symbol = symbol;
        Index = index;
        symbol.AutoSelect = true;
        m_color.color = symbol.Color;
        m_number.text = (index + 1).ToString();
    }

    public void OnPointerClick(PointerEventData eventData)
    {
        OnSelected.SafeInvoke(m_symbol);
    }

    public void SetSelectSymbol(bool selected)
    {
        transform.localScale = selected ? GameConfig.Instance.UISymbolEnabledSize : GameConfig.Instance.UISymbolDisabledSize;
    }

    public void SetProgressSymbol(float progress)
    {
        m_done.SetActive(progress >= 1);
    }
}
