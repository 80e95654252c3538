// Stand-in for the UI extensions the scripts use (UnityEngine.UI.Extensions): CLZF2.Decompress (the LZF format,
// for real), HorizontalScrollSnap and TableLayoutGroup (plain components holding what the scripts set).
using System.Collections.Generic;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI.Extensions
{
	public static class CLZF2
	{
		public static byte[] Decompress(byte[] input)
		{
			var o = new List<byte>(input.Length * 4);
			for (int i = 0; i < input.Length;)
			{
				int c = input[i++];
				if (c < 32)   // a run of c + 1 literal bytes
				{
					for (int n = 0; n <= c; n++) o.Add(input[i++]);
					continue;
				}
				int len = c >> 5, from = o.Count - ((c & 31) << 8) - 1;   // a back reference
				if (len == 7) len += input[i++];
				from -= input[i++];
				for (len += 2; len > 0; len--) o.Add(o[from++]);
			}
			return o.ToArray();
		}
	}

	// Pages are the children of _scroll_rect.content, laid side by side one view width apart.
	public class HorizontalScrollSnap : MonoBehaviour, IEndDragHandler
	{
		[System.Serializable] public class SelectionPageChangedEvent : UnityEvent<int> { }

		public ScrollRect _scroll_rect;
		public SelectionPageChangedEvent OnSelectionPageChangedEvent = new SelectionPageChangedEvent();
		int m_Page;

		float Width => ((RectTransform)_scroll_rect.transform).rect.width;

		public void UpdateLayout()
		{
			var content = _scroll_rect.content;
			for (int i = 0; i < content.childCount; i++) ((RectTransform)content.GetChild(i)).anchoredPosition = new Vector2(i * Width, 0);
		}

		public void GoToScreen(int screenIndex)
		{
			m_Page = Mathf.Clamp(screenIndex, 0, Mathf.Max(0, _scroll_rect.content.childCount - 1));
			_scroll_rect.content.anchoredPosition = new Vector2(-m_Page * Width, _scroll_rect.content.anchoredPosition.y);
			OnSelectionPageChangedEvent.Invoke(m_Page);
		}

		// A swipe ends on the next or previous page.
		public void OnEndDrag(PointerEventData eventData) { GoToScreen(m_Page + System.Math.Sign(eventData.pressPosition.x - eventData.position.x)); }
	}

	public class TableLayoutGroup : MonoBehaviour
	{
		public float MinimumRowHeight;
		public float[] ColumnWidths = new float[0];
	}
}
