// Part of the engine stand-in (a stand-in, not the engine): the host's input queue and its delivery at the
// start of each frame — touches (finger 0 also drives mouse button 0 and Input.mousePosition, as on a phone),
// keys, and the pointer events an EventSystem sends to UI handlers (down, up, click, begin/drag/end).
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;

namespace StandIn
{
	public static class HostInput
	{
		static readonly object s_Lock = new object();
		static readonly Queue<IEnumerator> s_Queue = new Queue<IEnumerator>();
		static IEnumerator s_Current;
		const int Steps = 6;

		/// <summary>Pointer down, then (next frame) up and click on target, at screen (default: the target's centre).</summary>
		public static void Click(GameObject target, Vector2? screen = null) { Enqueue(Press(target, screen, 0f)); }
		/// <summary>Pointer down on target now, up after the given seconds while frames run.</summary>
		public static void Hold(GameObject target, float seconds) { Enqueue(Press(target, null, seconds)); }
		/// <summary>Press on target at from, move to to over a few frames (begin drag, drag...), release (end drag).</summary>
		public static void Drag(GameObject target, Vector2 from, Vector2 to) { Enqueue(DragSteps(target, from, to)); }
		/// <summary>Two touches around the screen centre whose distance changes by factor over a few frames.</summary>
		public static void Pinch(float factor) { Enqueue(PinchSteps(factor)); }
		/// <summary>One touch from the screen centre moving by delta over a few frames.</summary>
		public static void Pan(Vector2 delta) { Enqueue(PanSteps(delta)); }
		/// <summary>Key down for one frame, then key up the next frame.</summary>
		public static void Key(KeyCode key) { Enqueue(KeySteps(key)); }
		/// <summary>Presses the next GUI.Button labelled label; with text, first types it into the GUI.TextField drawn before that button.</summary>
		public static void Gui(string label, string text = null) { lock (s_Lock) { s_GuiLabel = label; s_GuiText = text; s_GuiField = -1; s_GuiTyped = false; } }
		/// <summary>True while queued input (or a GUI press) is still to be delivered.</summary>
		public static bool Pending { get { lock (s_Lock) return s_Current != null || s_Queue.Count > 0 || s_GuiLabel != null; } }

		static void Enqueue(IEnumerator steps) { lock (s_Lock) s_Queue.Enqueue(steps); }

		internal static void Clear()
		{
			lock (s_Lock) { s_Queue.Clear(); s_Current = null; s_GuiLabel = null; s_GuiText = null; }
			Input.s_Touches.Clear(); Input.s_Down.Clear(); Input.s_Up.Clear(); Input.s_Held.Clear();
			Input.s_MousePosition = Vector3.zero; Input.multiTouchEnabled = true;
			s_GuiCount = 0; s_GuiLast = -1;
		}

		// One frame of input: per-frame flags end, ended touches go, then the current command takes its next step.
		internal static void Step()
		{
			Input.s_Down.Clear(); Input.s_Up.Clear();
			Input.s_Touches.RemoveAll(t => t.phase == TouchPhase.Ended || t.phase == TouchPhase.Canceled);
			for (int i = 0; i < Input.s_Touches.Count; i++) { var t = Input.s_Touches[i]; t.phase = TouchPhase.Stationary; t.deltaPosition = Vector2.zero; Input.s_Touches[i] = t; }
			IEnumerator cur;
			lock (s_Lock)
			{
				if (s_Current == null && s_Queue.Count > 0) s_Current = s_Queue.Dequeue();
				cur = s_Current;
			}
			if (cur == null) return;
			bool more;
			try { more = cur.MoveNext(); }
			catch (Exception e) { Debug.LogException(e); more = false; }
			if (!more) lock (s_Lock) if (s_Current == cur) s_Current = null;
		}

		// ---- touches ----
		static void SetTouch(int id, Vector2 pos, TouchPhase phase)
		{
			int i = Input.s_Touches.FindIndex(t => t.fingerId == id);
			var old = i >= 0 ? Input.s_Touches[i].position : pos;
			var touch = new Touch { fingerId = id, position = pos, deltaPosition = phase == TouchPhase.Began ? Vector2.zero : pos - old, phase = phase };
			if (i >= 0) Input.s_Touches[i] = touch; else Input.s_Touches.Add(touch);
			if (id != 0) return;
			Input.s_MousePosition = pos;
			if (phase == TouchPhase.Began) { Input.s_Down.Add(KeyCode.Mouse0); Input.s_Held.Add(KeyCode.Mouse0); }
			if (phase == TouchPhase.Ended) { Input.s_Up.Add(KeyCode.Mouse0); Input.s_Held.Remove(KeyCode.Mouse0); }
		}

		static IEnumerator KeySteps(KeyCode key)
		{
			Input.s_Down.Add(key); Input.s_Held.Add(key);
			yield return null;
			Input.s_Up.Add(key); Input.s_Held.Remove(key);
		}

		static Vector2 Centre => new Vector2(Screen.width * 0.5f, Screen.height * 0.5f);

		static IEnumerator PinchSteps(float factor)
		{
			float d0 = Screen.width * 0.25f;
			Vector2 c = Centre, dir = new Vector2(0.5f, 0f);
			SetTouch(0, c - dir * d0, TouchPhase.Began); SetTouch(1, c + dir * d0, TouchPhase.Began);
			for (int k = 1; k <= Steps; k++)
			{
				yield return null;
				float d = Mathf.Lerp(d0, d0 * factor, (float)k / Steps);
				SetTouch(0, c - dir * d, TouchPhase.Moved); SetTouch(1, c + dir * d, TouchPhase.Moved);
			}
			yield return null;
			SetTouch(0, c - dir * d0 * factor, TouchPhase.Ended); SetTouch(1, c + dir * d0 * factor, TouchPhase.Ended);
		}

		static IEnumerator PanSteps(Vector2 delta)
		{
			var c = Centre;
			SetTouch(0, c, TouchPhase.Began);
			for (int k = 1; k <= Steps; k++) { yield return null; SetTouch(0, c + delta * ((float)k / Steps), TouchPhase.Moved); }
			yield return null;
			SetTouch(0, c + delta, TouchPhase.Ended);
		}

		// ---- pointer on a UI (or other) object ----
		static IEnumerator Press(GameObject target, Vector2? screen, float hold)
		{
			var pos = screen ?? ScreenPoint(target);
			var p = Down(target, pos);
			float end = Time.realtimeSinceStartup + hold;
			do yield return null; while (Time.realtimeSinceStartup < end);
			Up(p, target, pos);
		}

		static IEnumerator DragSteps(GameObject target, Vector2 from, Vector2 to)
		{
			var p = Down(target, from);
			for (int k = 1; k <= Steps; k++) { yield return null; Move(p, Vector2.Lerp(from, to, (float)k / Steps)); }
			yield return null;
			Up(p, target, to);
		}

		/// <summary>The target's centre on screen: canvas pixels for an overlay canvas, else through the canvas or main camera.</summary>
		static Vector2 ScreenPoint(GameObject go)
		{
			if (go == null) return Centre;
			var pos = go.transform.position;
			if (go.transform is RectTransform rt)
				pos += Vector3.Scale(new Vector3((0.5f - rt.pivot.x) * rt.rect.width, (0.5f - rt.pivot.y) * rt.rect.height, 0f), rt.lossyScale);
			var canvas = go.GetComponentInParent<Canvas>();
			var cam = canvas != null ? (canvas.renderMode == RenderMode.ScreenSpaceOverlay ? null : canvas.worldCamera) : Camera.main;
			if (cam != null) return cam.WorldToScreenPoint(pos);
			return canvas != null ? new Vector2(pos.x, pos.y) : Centre;
		}

		/// <summary>UI events go out only through an enabled EventSystem and to an active target.</summary>
		static bool UiAllowed(GameObject target)
		{
			if (EventSystem.current == null) { Console.WriteLine("[input] UI input refused: no enabled EventSystem"); return false; }
			if (target == null || !target.activeInHierarchy) { Console.WriteLine("[input] UI input refused: the target is not active"); return false; }
			return true;
		}

		static PointerEventData Down(GameObject target, Vector2 pos)
		{
			SetTouch(0, pos, TouchPhase.Began);
			if (!UiAllowed(target)) return null;
			var p = new PointerEventData(EventSystem.current)
			{
				pointerId = 0, position = pos, pressPosition = pos, button = PointerEventData.InputButton.Left,
				eligibleForClick = true,
			};
			p.pointerPress = ExecuteHierarchy<IPointerDownHandler>(target, p, h => h.OnPointerDown(p)) ?? GetEventHandler<IPointerClickHandler>(target);
			p.pointerDrag = GetEventHandler<IDragHandler>(target);
			return p;
		}

		static void Move(PointerEventData p, Vector2 pos)
		{
			SetTouch(0, pos, TouchPhase.Moved);
			if (p == null || EventSystem.current == null) return;
			p.delta = pos - p.position; p.position = pos;
			if (p.pointerDrag == null) return;
			if (!p.dragging && (pos - p.pressPosition).sqrMagnitude >= 100f) // the event system's 10 pixel drag threshold
			{
				Execute<IBeginDragHandler>(p.pointerDrag, h => h.OnBeginDrag(p));
				p.dragging = true;
			}
			if (!p.dragging) return;
			if (p.pointerPress != p.pointerDrag)
			{
				if (p.pointerPress != null) Execute<IPointerUpHandler>(p.pointerPress, h => h.OnPointerUp(p));
				p.eligibleForClick = false; p.pointerPress = null;
			}
			Execute<IDragHandler>(p.pointerDrag, h => h.OnDrag(p));
		}

		static void Up(PointerEventData p, GameObject target, Vector2 pos)
		{
			SetTouch(0, pos, TouchPhase.Ended);
			if (p == null || EventSystem.current == null) return;
			p.delta = pos - p.position; p.position = pos;
			if (p.pointerPress != null) Execute<IPointerUpHandler>(p.pointerPress, h => h.OnPointerUp(p));
			if (p.pointerPress != null && p.eligibleForClick && p.pointerPress == GetEventHandler<IPointerClickHandler>(target))
				Execute<IPointerClickHandler>(p.pointerPress, h => h.OnPointerClick(p));
			if (p.pointerDrag != null && p.dragging) Execute<IEndDragHandler>(p.pointerDrag, h => h.OnEndDrag(p));
			p.eligibleForClick = false; p.pointerPress = null; p.dragging = false; p.pointerDrag = null;
		}

		// ---- handler lookup, as the engine's ExecuteEvents ----
		static bool ShouldSend(Component c) { return c != null && (!(c is Behaviour b) || b.isActiveAndEnabled); }

		/// <summary>The nearest object from go up through its parents with an enabled handler of type T.</summary>
		static GameObject GetEventHandler<T>(GameObject go) where T : class
		{
			for (var t = go != null ? go.transform : null; t != null; t = t.parent)
				foreach (var c in t.gameObject.GetComponents<Component>())
					if (c is T && ShouldSend(c)) return t.gameObject;
			return null;
		}

		static bool Execute<T>(GameObject go, Action<T> call) where T : class
		{
			bool any = false;
			if (go == null) return false;
			foreach (var c in go.GetComponents<Component>())
				if (c is T h && ShouldSend(c))
				{
					any = true;
					try { call(h); } catch (Exception e) { Debug.LogException(e); }
				}
			return any;
		}

		static GameObject ExecuteHierarchy<T>(GameObject root, PointerEventData p, Action<T> call) where T : class
		{
			var h = GetEventHandler<T>(root);
			if (h != null) Execute(h, call);
			return h;
		}

		// ---- immediate-mode GUI (GUI.Button / GUI.TextField) ----
		static string s_GuiLabel, s_GuiText;
		static int s_GuiField = -1, s_GuiCount, s_GuiLast = -1;
		static bool s_GuiTyped;

		internal static string GuiTextField(string text, int maxLength)
		{
			int index = s_GuiCount++;
			s_GuiLast = index;
			lock (s_Lock)
			{
				if (s_GuiLabel == null || s_GuiText == null || s_GuiField != index) return text;
				s_GuiTyped = true;
				return maxLength >= 0 && s_GuiText.Length > maxLength ? s_GuiText.Substring(0, maxLength) : s_GuiText;
			}
		}

		internal static bool GuiButton(string label)
		{
			lock (s_Lock)
			{
				if (s_GuiLabel == null || s_GuiLabel != label) return false;
				if (s_GuiText != null && !s_GuiTyped && s_GuiLast >= 0)
				{
					s_GuiField = s_GuiLast; // type into that field in the next OnGUI pass, then press
					return false;
				}
				s_GuiLabel = null; s_GuiText = null; s_GuiField = -1; s_GuiTyped = false;
				return true;
			}
		}

		internal static void EndGui() { s_GuiCount = 0; s_GuiLast = -1; }
	}

	public static partial class Player
	{
		static partial void DeliverInput() { HostInput.Step(); }
		static partial void AfterGui() { HostInput.EndGui(); }
		static partial void ResetInput()
		{
			HostInput.Clear();
			EventSystem.ResetAll();
			RenderTexture.active = null;
			GUI.Reset();
		}
	}
}
