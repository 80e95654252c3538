/*
 * Lets the player drag a tutorial polygon's fill piece onto its target sprite. OnBeginDrag sizes
 * the piece to the target and computes an offset, and OnDrag and Move keep it under the pointer.
 * OnEndDrag either locks the piece in and reports it to TutorialManager, or resets it. Update ends
 * the drag itself when the tracked mouse button or finger is gone.
 */
using UnityEngine.UI;
using UnityEngine;
using System.Linq;
using UnityEngine.EventSystems;

public class TutorialDragAndDrop : MonoBehaviour, IBeginDragHandler, IDragHandler, IEndDragHandler
{
	public int index;

	private TutorialManager tutorial;
	private TutorialUIpolygons thiz;
	private Transform move;
	private Transform to;
    private Vector3 offset;

	/// <summary>
	/// Holds the pointer id of the active drag, or -1 when no drag is running.
	/// </summary>
	private int movingNowID = -1;

	private void Awake()
	{
		thiz = GetComponent<TutorialUIpolygons>();
		move = thiz.fill.transform;
		tutorial = FindObjectOfType<TutorialManager>();
		thiz.scale = 1;
    }

	public void OnBeginDrag(PointerEventData eventData)
	{
		Log("OnBeginDrag");
		to = tutorial.modelSpriteRenderers[index].transform;
		offset = tutorial.center - tutorial.centers[index];
        // Ratio of world scales, so the piece matches the target's size inside its own parent.
        thiz.scale = to.lossyScale.x / move.parent.lossyScale.x;
		move.localScale = Vector3.one * thiz.scale;
		offset = offset * move.localScale.x;
		// The offset is scaled, its y flipped and raised 40 units before Move adds it in local
		// space.
		offset.y = -offset.y;
		offset.y += 40;
		thiz.outline.enabled = true;
		Move(eventData.position);

		TutorialManager.LetsRepeat = false;

		movingNowID = eventData.pointerId;
    }

	public void OnDrag(PointerEventData eventData)
	{
		Log("OnDrag");
		Move(eventData.position);
	}

	public void OnEndDrag(PointerEventData eventData)
	{
		Log("OnEndDrag");
		// A drop counts only within 0.2 world units of the target.
		if ((to.position - move.position).magnitude < 0.2f)
		{
			thiz.fill.enabled = false;
			tutorial.PolygonSetted(index);
			this.enabled = false;

			TutorialManager.LetsRepeatStop = false;
			TutorialManager.HideRenderer(thiz.outline);

			AudioManager.PlaySet();
        }
		else
		{
			thiz.outline.enabled = false;
			move.localScale = Vector3.one;
			thiz.scale = 1;
			move.localPosition = new Vector3(0, 0, 0.2f);

			TutorialManager.LetsRepeat = true;

			AudioManager.PlayReturn();
		}

		movingNowID = -1;
	}

	private void Update()
	{
		if (movingNowID != -1)
		{
			if (Input.GetMouseButtonUp(0))
			{
				// OnEndDrag does not read its argument, so null is enough here.
				OnEndDrag(null);
			}
			else if (Input.touchCount == 0)
            {
				OnEndDrag(null);
            }
			else
			{
                // A touch is still held when any active touch has the stored finger id.
                bool fingerStillDown = Input.touches.Any((touch) => { return touch.fingerId == movingNowID; });
				if (!fingerStillDown)
				{
					OnEndDrag(null);
				}
            }
        }
	}

	public void Move(Vector3 pos)
	{
		pos = tutorial.castCamera.ScreenToWorldPoint(pos);
		pos.z = move.parent.TransformVector(Vector2.zero).z;
		move.position = pos;

		pos = move.localPosition + offset;
		pos.z = 0;
		move.localPosition = pos;
	}

	public void Log(string log)
	{
	}
}
