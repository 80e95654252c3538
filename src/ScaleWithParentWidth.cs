/*
 * Scales this object uniformly so its rect width matches a given parent's width. For example, a
 * 1080-wide parent over a 540-wide child gives scale 2. With auto set, this happens at Start.
 */
using UnityEngine;

public class ScaleWithParentWidth : MonoBehaviour {

	// Use this for initialization
    [ContextMenu("Apply")]
	void Start () {
        if (auto)
            Init(transform.parent.GetComponent<RectTransform>());
	}

    public void Init(RectTransform father)
    {
        var rt = transform.GetComponent<RectTransform>();

       transform.localScale = Vector3.one * father.rect.width / rt.rect.width;
    }

    public bool auto = false;

}
