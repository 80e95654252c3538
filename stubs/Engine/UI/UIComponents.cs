// Part of the engine stand-in (a stand-in, not the engine): UnityEngine.UI components and the canvas
// types. Plain components holding what scripts set; no drawing, no layout pass (layout calls are no-ops).
using System;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine
{
	public enum RenderMode { ScreenSpaceOverlay, ScreenSpaceCamera }

	public class Canvas : Behaviour
	{
		public RenderMode renderMode;
		public Camera worldCamera;
		public int sortingOrder;
	}
}

namespace UnityEngine.UI
{
	public abstract class Graphic : UIBehaviour
	{
		public Color color = Color.white;
		public RectTransform rectTransform => transform as RectTransform;
	}

	public class Image : Graphic
	{
		public Sprite sprite;
		public int fillOrigin;
		[SerializeField] float m_FillAmount = 1f;
		public float fillAmount { get => m_FillAmount; set => m_FillAmount = Mathf.Clamp01(value); }
		/// <summary>
		/// Empty in this stub; Unity's SetNativeSize resizes the RectTransform to the sprite's
		/// native size.
		/// </summary>
		public void SetNativeSize() { }
	}

	public class RawImage : Graphic
	{
		public Texture texture;
		public Rect uvRect = new Rect(0f, 0f, 1f, 1f);
	}

	public class Text : Graphic
	{
		public string text = "";
		public int resizeTextMaxSize = 40;
	}

	public class Selectable : UIBehaviour
	{
		public bool interactable = true;

		/// <summary>
		/// Here only the flag counts; Unity's IsInteractable also gives false when a parent
		/// CanvasGroup blocks interaction.
		/// </summary>
		public virtual bool IsInteractable() { return interactable; }
	}

	public class Button : Selectable, IPointerClickHandler
	{
		[Serializable] public class ButtonClickedEvent : UnityEvent { }
		public ButtonClickedEvent onClick = new ButtonClickedEvent();

		public virtual void OnPointerClick(PointerEventData eventData)
		{
			if (eventData.button != PointerEventData.InputButton.Left || !IsActive() || !IsInteractable()) return;
			onClick.Invoke();
		}
	}

	public class Toggle : Selectable, IPointerClickHandler
	{
		[Serializable] public class ToggleEvent : UnityEvent<bool> { }
		public ToggleEvent onValueChanged = new ToggleEvent();
		[SerializeField] bool m_IsOn;

		public bool isOn { get => m_IsOn; set => Set(value, true); }

		void Set(bool value, bool send)
		{
			if (m_IsOn == value) return;
			m_IsOn = value;
			if (send) onValueChanged.Invoke(m_IsOn);
		}

		public virtual void OnPointerClick(PointerEventData eventData)
		{
			if (eventData.button != PointerEventData.InputButton.Left || !IsActive() || !IsInteractable()) return;
			isOn = !isOn;
		}
	}

	/// <summary>Scroll view: normalized positions move the content over the viewport (content size minus
	/// viewport size); a host drag moves the content by the pointer's delta. onValueChanged gets normalizedPosition.</summary>
	public class ScrollRect : UIBehaviour, IDragHandler
	{
		[Serializable] public class ScrollRectEvent : UnityEvent<Vector2> { }

		public RectTransform content;
		public RectTransform viewport;
		public bool horizontal = true;
		public bool vertical = true;
		public ScrollRectEvent onValueChanged = new ScrollRectEvent();

		Vector2 Range
		{
			get
			{
				var view = viewport != null ? viewport : transform as RectTransform;
				if (content == null || view == null) return Vector2.zero;
				return new Vector2(Mathf.Max(0f, content.rect.width - view.rect.width), Mathf.Max(0f, content.rect.height - view.rect.height));
			}
		}

		// Content anchored at the view's top-left: x = -h * range.x, y = (1 - v) * range.y.
		public Vector2 normalizedPosition
		{
			get
			{
				if (content == null) return new Vector2(0f, 1f);
				var r = Range; var p = content.anchoredPosition;
				return new Vector2(r.x > 0 ? Mathf.Clamp01(-p.x / r.x) : 0f, r.y > 0 ? Mathf.Clamp01(1f - p.y / r.y) : 1f);
			}
			set { SetNormalized(value); }
		}
		public float verticalNormalizedPosition { get => normalizedPosition.y; set => SetNormalized(new Vector2(normalizedPosition.x, value)); }

		void SetNormalized(Vector2 n)
		{
			if (content == null) return;
			var r = Range; var p = content.anchoredPosition;
			Move(new Vector2(-Mathf.Clamp01(n.x) * r.x, (1f - Mathf.Clamp01(n.y)) * r.y) - p);
		}

		void Move(Vector2 d)
		{
			if (content == null) return;
			if (!horizontal) d.x = 0f;
			if (!vertical) d.y = 0f;
			if (d == Vector2.zero) return;
			var p = content.anchoredPosition + d;
			var r = Range;
			// Clamps to the range at once, unlike Unity's default elastic movement, which lets
			// content overshoot and spring back.
			p = new Vector2(Mathf.Clamp(p.x, -r.x, 0f), Mathf.Clamp(p.y, 0f, r.y));
			if (p == content.anchoredPosition) return;
			content.anchoredPosition = p;
			onValueChanged.Invoke(normalizedPosition);
		}

		public virtual void OnDrag(PointerEventData eventData) { Move(eventData.delta); }
	}

	public class VerticalLayoutGroup : UIBehaviour
	{
		public float spacing;
	}

	public class ContentSizeFitter : UIBehaviour
	{
		public virtual void SetLayoutHorizontal() { }
	}

	public class LayoutElement : UIBehaviour
	{
		public bool ignoreLayout;
	}

	public class Mask : UIBehaviour
	{
		/// <summary>
		/// Returns the material unchanged, while Unity's Mask returns a stencil material when it is
		/// active.
		/// </summary>
		public virtual Material GetModifiedMaterial(Material baseMaterial) { return baseMaterial; }
	}
}
