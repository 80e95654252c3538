/*
 * One paint symbol shared by every region with the same key. The first GetMaterial call creates a
 * single material that all those regions render with, and each caller is registered so highlight,
 * zoom and number display can be pushed to them together. HideTexture changes the look for a
 * while, and ResetTexture restores the saved highlight state and the wrong-color tints.
 */
using Boo.Lang;
using System;
using UnityEngine;
using Random = UnityEngine.Random;

public class LayerSymbolItem : MonoBehaviour
{
    /// <summary>
    /// Filled only by GetMaterial, with each region listed once.
    /// </summary>
    private readonly List<LayerImageItem> m_items = new List<LayerImageItem>();
    private float m_maxSize;
    private static Color WHITE_COLOR = Color.white;
    private Color m_currentColor;
    private bool m_currentHighlighted;
    private float m_currentOpacity;
    private Material m_material;
    public string Key;
    public Color Color;
    public int TextureId;
    public GameEnums.Symboltems ItemType;

    public bool IsComplete { get; set; }
    public bool AutoSelect { get; set; }

    public int Index { get; set; }

    public float MaxSize
    {
        get { return m_maxSize; }
        set
        {
            // Only grows, so it ends as the largest value any region reported.
            if (value > m_maxSize)
            {
                m_maxSize = value;
            }
        }
    }
    public Mesh Number
    {
        // Wraps when symbols outnumber meshes, e.g. Index 11 with 10 meshes uses mesh 1.
        get { return GameConfig.Instance.NumberMeshes[Index % GameConfig.Instance.NumberMeshes.Length]; }
    }

    public void Initialize()
    {
        IsComplete = false;

        if (m_material != null)
        {
            SetHighlighted(false, true);
        }
    }

    public bool HasMaterial()
    {
        return m_material != null;
    }

    public Material GetMaterial(LayerImageItem item)
    {
        if (!m_items.Contains(item))
        {
            m_items.Add(item);
        }

        // Later callers get the existing material, with highlight forcibly reset to off.
        if (m_material != null)
        {
            SetHighlighted(false, true);
            return m_material;
        }

        
        m_material = new Material(GameConfig.Instance.ImageDefaultMaterial);
        m_material.SetTexture("_MainTex", GameConfig.Instance.TransparentTexture);
        m_material.SetFloat("_Opacity", 1.0f);
        
        m_material.mainTextureScale = new Vector2(GameConfig.Instance.MinMaxMaterialZoom.x, GameConfig.Instance.MinMaxMaterialZoom.x);

        return m_material;
    }

    public void SetZoom(float zoomPercent)
    {
        foreach (LayerImageItem item in m_items)
        {
            item.SetZoom(zoomPercent);
        }
    }
    public void SetHighlighted(bool isHighlighted, bool isForce = false, bool isSaveHighlightedState = true)
    {
        // Completed symbols ignore highlight changes unless forced; passing isSaveHighlightedState
        // false changes the look without overwriting the state that ResetTexture restores.
        if (IsComplete && !isForce)
        {
            return;
        }

        if (isSaveHighlightedState)
        {
            m_currentHighlighted = isHighlighted;
        }
        m_material.SetColor("_Color", isHighlighted ? GameConfig.Instance.EnabledColor : GameConfig.Instance.DisabledColor);
        m_material.SetFloat("_IsHover", isHighlighted ? 1 : 0);

        foreach (LayerImageItem item in m_items)
        {
            item.SetHighlighted(isHighlighted);
        }
    }

    public void HideTexture()
    {
        SetHighlighted(false, true, false);
        foreach (LayerImageItem item in m_items)
        {
            // Only regions once tapped with a wrong symbol are touched: completed ones are hidden
            // and the rest lose their tint.
            if (string.IsNullOrEmpty(item.WrongKey))
            {
                continue;
            }
            if (item.IsComplete)
            {
                item.gameObject.SetActive(false);
            }
            else
            {
                item.ResetWrongColor();
            }
        }
    }

    public void ResetTexture()
    {
        SetHighlighted(m_currentHighlighted, true, false);
        foreach (LayerImageItem item in m_items)
        {
            if (item.IsComplete || string.IsNullOrEmpty(item.WrongKey))
            {
                continue;
            }
            item.SetWrongColor();
        }
    }

    public void EnableNumbers()
    {
        // Resets the texture, then has every registered region show this symbol's number mesh.
        m_material.SetTexture("_MainTex", GameConfig.Instance.TransparentTexture);
        foreach (LayerImageItem item in m_items)
        {
            item.ShowNumber(Number);
        }
    }
}
