using UnityEngine;
using UnityEngine.UI;

[ExecuteInEditMode]
public class MyUIMask : Mask
{   
    public bool useAlpha;

    private Material m_material;

    public override Material GetModifiedMaterial(Material baseMaterial)
    {
        // Every call makes a new copy, so each mask gets its own material instance. The copy made
        // before is no longer used and is destroyed.
        if (m_material != null) DestroyImmediate(m_material);
        return m_material = new Material(base.GetModifiedMaterial(baseMaterial));
    }
}
