// Part of the engine stand-in (a stand-in, not the engine): UnityEngine.EventSystems — the event
// system object, pointer event data and handler interfaces. Delivery is in Input/HostInput.cs.
using System;
using System.Collections.Generic;
using UnityEngine.Events;

namespace UnityEngine.EventSystems
{
	public abstract class UIBehaviour : MonoBehaviour
	{
		protected virtual void OnEnable() { }
		protected virtual void Start() { }
		protected virtual void OnDisable() { }
		public virtual bool IsActive() { return isActiveAndEnabled; }
	}

	public class EventSystem : UIBehaviour
	{
		static readonly List<EventSystem> s_Enabled = new List<EventSystem>();

		/// <summary>The last enabled event system (null when none is enabled).</summary>
		public static EventSystem current
		{
			// Unity returns the earliest enabled event system in its list unless current was
			// assigned, while this getter takes the most recently enabled one. This stub also has
			// no setter.
			get
			{
				for (int i = s_Enabled.Count - 1; i >= 0; i--)
					if (s_Enabled[i] != null && s_Enabled[i].isActiveAndEnabled) return s_Enabled[i];
				return null;
			}
		}

		protected override void OnEnable() { s_Enabled.Remove(this); s_Enabled.Add(this); }
		protected override void OnDisable() { s_Enabled.Remove(this); }
		internal static void ResetAll() { s_Enabled.Clear(); }
	}

	public class BaseEventData
	{
		/// <summary>
		/// The event system argument is ignored here, whereas Unity's BaseEventData keeps it for
		/// members such as selectedObject, which this stub lacks.
		/// </summary>
		public BaseEventData(EventSystem eventSystem) { }
	}

	public class PointerEventData : BaseEventData
	{
		public enum InputButton { Left = 0 }

		public PointerEventData(EventSystem eventSystem) : base(eventSystem) { }
		public int pointerId;
		public Vector2 position;
		public Vector2 delta;
		public Vector2 pressPosition;
		public InputButton button;
		public bool dragging;
		public bool eligibleForClick;
		public GameObject pointerPress;
		public GameObject pointerDrag;
	}

	public interface IEventSystemHandler { }
	public interface IPointerDownHandler : IEventSystemHandler { void OnPointerDown(PointerEventData eventData); }
	public interface IPointerUpHandler : IEventSystemHandler { void OnPointerUp(PointerEventData eventData); }
	public interface IPointerClickHandler : IEventSystemHandler { void OnPointerClick(PointerEventData eventData); }
	public interface IBeginDragHandler : IEventSystemHandler { void OnBeginDrag(PointerEventData eventData); }
	public interface IDragHandler : IEventSystemHandler { void OnDrag(PointerEventData eventData); }
	public interface IEndDragHandler : IEventSystemHandler { void OnEndDrag(PointerEventData eventData); }

	public enum EventTriggerType { PointerDown = 2, PointerUp = 3, PointerClick = 4, Drag = 5, BeginDrag = 13, EndDrag = 14 }

	/// <summary>Inspector-wired pointer callbacks (pointer down/up/click and drags).</summary>
	public class EventTrigger : MonoBehaviour, IPointerDownHandler, IPointerUpHandler, IPointerClickHandler, IBeginDragHandler, IDragHandler, IEndDragHandler
	{
		[Serializable] public class TriggerEvent : UnityEvent<BaseEventData> { }
		[Serializable] public class Entry { public EventTriggerType eventID = EventTriggerType.PointerClick; public TriggerEvent callback = new TriggerEvent(); }

		public List<Entry> triggers = new List<Entry>();

		void Run(EventTriggerType id, BaseEventData data)
		{
			foreach (var e in triggers.ToArray()) if (e.eventID == id && e.callback != null) e.callback.Invoke(data);
		}
		public virtual void OnPointerDown(PointerEventData d) { Run(EventTriggerType.PointerDown, d); }
		public virtual void OnPointerUp(PointerEventData d) { Run(EventTriggerType.PointerUp, d); }
		public virtual void OnPointerClick(PointerEventData d) { Run(EventTriggerType.PointerClick, d); }
		public virtual void OnBeginDrag(PointerEventData d) { Run(EventTriggerType.BeginDrag, d); }
		public virtual void OnDrag(PointerEventData d) { Run(EventTriggerType.Drag, d); }
		public virtual void OnEndDrag(PointerEventData d) { Run(EventTriggerType.EndDrag, d); }
	}
}
