/*
 * Holds one row's two ModelUI cells and its layout markers; Inside reports whether the center
 * marker lies within the rectangle bounded by the manager's top, bottom, left and right markers.
 */
using UnityEngine;

public class PairUI : MonoBehaviour
{
    public ModelUI[] models;
    public Transform top, center, bottom;
    public RectTransform rect;

    private PairManager _manager;
    
    public float viewTime;
    private const float WAIT_SCROLL_TIME = 1f;
    
    public void InitManager(PairManager manager)
    {
        _manager = manager;
    }

    public bool Inside()
    {
        // Returns false when no center marker is set.
        return center ? center.position.y < _manager.top.position.y && center.position.y > _manager.bottom.position.y && center.position.x < _manager.right.position.x && center.position.x > _manager.left.position.x : false;
    }
}
