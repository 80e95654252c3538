using System;
using System.Threading.Tasks;
using UnityEngine;

/// <summary>
/// The game camera: pinch to zoom between the starting size and m_maxZoom times closer, drag over the
/// picture's free area to pan within the model bounds.
/// </summary>
public class ZoomCamera : MonoBehaviour
{
    /// <summary>
    /// Objects marking the picture's free area on screen.
    /// </summary>
    [Serializable]
    public class Box
    {
        public Transform m_leftTop;
        public Transform m_rightBottom;
    }

    public event Action<float> OnSizeCamera;

    public Box BoxBounds;

    [SerializeField] private float m_maxZoom = 5f;

    private float m_startSize;
    private Vector3 m_startPosition;
    private Vector2 m_modelCenter;
    private Vector2 m_modelSize;
    private bool m_slowMoving;
    private Rect m_freeArea;

    public Camera CameraPtr { get; private set; }

    /// <summary>
    /// 1 at the starting size, larger when closer.
    /// </summary>
    public float CurrentZoom => m_startSize / CameraPtr.orthographicSize;

    /// <summary>
    /// 0 at the starting size, 1 at the closest zoom.
    /// </summary>
    public float Coefficient => Mathf.InverseLerp(m_startSize, m_startSize / m_maxZoom, CameraPtr.orthographicSize);

    private void Awake()
    {
        CameraPtr = GetComponent<Camera>();
        InitStart();
    }

    public void InitStart()
    {
        m_startSize = CameraPtr.orthographicSize;
        m_startPosition = transform.position;
        // The free area on screen at the starting view: a one-finger drag pans only over it.
        var leftTop = CameraPtr.WorldToScreenPoint(BoxBounds.m_leftTop.position);
        var rightBottom = CameraPtr.WorldToScreenPoint(BoxBounds.m_rightBottom.position);
        m_freeArea = Rect.MinMaxRect(leftTop.x, rightBottom.y, rightBottom.x, leftTop.y);
    }

    public void SetModelBounds(Vector2 center, Vector2 size)
    {
        m_modelCenter = center;
        m_modelSize = size;
    }

    public void SetSlowMoving(bool slowMoving)
    {
        m_slowMoving = slowMoving;
    }

    /// <summary>
    /// Eases back to the starting view, slower while slow moving is set.
    /// </summary>
    public async Task ChangeToInit()
    {
        while (this && (Mathf.Abs(CameraPtr.orthographicSize - m_startSize) > 0.01f || Vector3.Distance(transform.position, m_startPosition) > 0.01f))
        {
            var step = Mathf.Clamp01(Time.deltaTime * (m_slowMoving ? 4f : 12f));
            SetSize(Mathf.Lerp(CameraPtr.orthographicSize, m_startSize, step));
            transform.position = Vector3.Lerp(transform.position, m_startPosition, step);
            await Awaiters.NextFrame;
        }
        if (this)
        {
            SetSize(m_startSize);
            transform.position = m_startPosition;
        }
    }

    private void Update()
    {
        var touches = Input.touches;
        if (m_slowMoving || touches.Length == 0)
        {
            return;
        }

        if (touches.Length >= 2)
        {
            var distance = Vector2.Distance(touches[0].position, touches[1].position);
            var lastDistance = Vector2.Distance(touches[0].position - touches[0].deltaPosition, touches[1].position - touches[1].deltaPosition);
            if (distance > 0 && lastDistance > 0)
            {
                SetSize(CameraPtr.orthographicSize * lastDistance / distance);
            }
        }
        else if (m_freeArea.Contains(touches[0].position))
        {
            var move = CameraPtr.ScreenToWorldPoint(touches[0].position - touches[0].deltaPosition) - CameraPtr.ScreenToWorldPoint(touches[0].position);
            transform.position += new Vector3(move.x, move.y, 0);
        }

        // The camera's centre stays over the model, or where it started.
        var min = Vector2.Min(m_modelCenter - m_modelSize / 2, m_startPosition);
        var max = Vector2.Max(m_modelCenter + m_modelSize / 2, m_startPosition);
        var position = transform.position;
        transform.position = new Vector3(Mathf.Clamp(position.x, min.x, max.x), Mathf.Clamp(position.y, min.y, max.y), position.z);
    }

    private void SetSize(float size)
    {
        CameraPtr.orthographicSize = Mathf.Clamp(size, m_startSize / m_maxZoom, m_startSize);
        OnSizeCamera.SafeInvoke(CurrentZoom);
    }
}
