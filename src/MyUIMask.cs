using UnityEngine;
using UnityEngine.UI;

[ExecuteInEditMode]
public class MyUIMask : Mask
{   
    public bool useAlpha;

    public override Material GetModifiedMaterial(Material baseMaterial)
    {
        // Every call makes a new copy, so each mask gets its own material instance.
        return new Material(base.GetModifiedMaterial(baseMaterial));
    }
}
