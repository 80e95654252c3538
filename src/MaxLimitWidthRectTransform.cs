/*
 * Each frame, scales this RectTransform down uniformly in x and y when its sizeDelta width exceeds
 * limitTransform's width. Start runs the check once immediately, and the scale is never raised
 * back.
 */
using UnityEngine;

public class MaxLimitWidthRectTransform : MonoBehaviour
{
    public RectTransform limitTransform;

    private RectTransform tr;

	// Use this for initialization
	void Start ()
    {
        tr = transform as RectTransform;

        LateUpdate();
	}
	
	void LateUpdate ()
    {
        if(limitTransform.rect.width < tr.sizeDelta.x)
        {
            tr.localScale = new Vector3(limitTransform.rect.width / tr.sizeDelta.x, limitTransform.rect.width / tr.sizeDelta.x, tr.localScale.z);
        }
	}
}
