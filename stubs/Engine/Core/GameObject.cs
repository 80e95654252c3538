// Part of the engine stand-in (stands in for UnityEngine.GameObject): components, activation, tag/layer, messages.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	public sealed class GameObject : Object
	{
		internal readonly List<Component> m_Components = new List<Component>();
		internal bool m_ActiveSelf = true;
		internal bool m_Asset;          // part of a loaded prefab/asset: no lifecycle, not in a scene
		internal bool m_DontDestroy;    // root kept across scene loads
		internal RectTransform m_Transform;
		string m_Tag = "Untagged";

		public GameObject(string name) : this(name, false) { }
		internal GameObject(string name, bool asset)
		{
			this.name = name;
			m_Asset = asset;
			m_Transform = new RectTransform();
			m_Transform.m_GameObject = this;
			m_Components.Add(m_Transform);
			if (!m_Asset) StandIn.Player.AddRoot(this);
		}

		public Transform transform => m_Transform;
		/// <summary>
		/// Any int is kept as the layer, where Unity rejects one outside 0 to 31.
		/// </summary>
		public int layer { get; set; }
		/// <summary>
		/// Any string is accepted as a tag, and null becomes Untagged, while Unity throws when the
		/// tag is not defined.
		/// </summary>
		public string tag { get => m_Tag; set => m_Tag = value ?? "Untagged"; }
		public bool activeSelf => m_ActiveSelf;
		public bool activeInHierarchy => m_ActiveSelf && !m_Destroyed && (m_Transform.m_Parent == null || m_Transform.m_Parent.gameObject.activeInHierarchy);
		[Obsolete] public bool active { get => activeInHierarchy; set => SetActive(value); }
		public bool CompareTag(string t) => m_Tag == t;

		// live: its components get messages
		internal bool IsLive => !m_Asset && !m_Destroyed && activeInHierarchy;

		public void SetActive(bool value)
		{
			if (m_ActiveSelf == value || m_Destroyed) return;
			m_ActiveSelf = value;
			StandIn.Player.Refresh(this);
		}

		public Component AddComponent(Type type)
		{
			if (m_Destroyed) return null;
			if (type == typeof(Transform) || type == typeof(RectTransform)) return m_Transform;
			var c = (Component)Activator.CreateInstance(type, true);
			return Attach(c, true);
		}
		public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));

		internal Component Attach(Component c, bool wake)
		{
			c.m_GameObject = this;
			m_Components.Add(c);
			if (c is MonoBehaviour mb) StandIn.Player.Register(mb);
			if (wake) StandIn.Player.RefreshComponent(c);
			return c;
		}

		public Component GetComponent(Type type) => m_Components.FirstOrDefault(c => !c.m_Destroyed && type.IsInstanceOfType(c));
		public T GetComponent<T>() => (T)(object)GetComponent(typeof(T));
		public T[] GetComponents<T>() => m_Components.Where(c => !c.m_Destroyed && c is T).Cast<T>().ToArray();

		public Component GetComponentInChildren(Type type, bool includeInactive = false) => GetComponentsInChildren(type, includeInactive).FirstOrDefault();
		public T GetComponentInChildren<T>(bool includeInactive = false) => (T)(object)GetComponentInChildren(typeof(T), includeInactive);
		public Component[] GetComponentsInChildren(Type type, bool includeInactive = false)
		{
			var list = new List<Component>();
			Collect(this, type, includeInactive, list);
			return list.ToArray();
		}
		public T[] GetComponentsInChildren<T>(bool includeInactive = false) => GetComponentsInChildren(typeof(T), includeInactive).Cast<T>().ToArray();
		static void Collect(GameObject go, Type type, bool includeInactive, List<Component> list)
		{
			if (!includeInactive && !go.activeInHierarchy) return;
			foreach (var c in go.m_Components) if (!c.m_Destroyed && type.IsInstanceOfType(c)) list.Add(c);
			foreach (var ch in go.m_Transform.m_Children) Collect(ch.gameObject, type, includeInactive, list);
		}
		public Component GetComponentInParent(Type type, bool includeInactive = false) => GetComponentsInParent(type, includeInactive).FirstOrDefault();
		public T GetComponentInParent<T>(bool includeInactive = false) => (T)(object)GetComponentInParent(typeof(T), includeInactive);
		public Component[] GetComponentsInParent(Type type, bool includeInactive = false)
		{
			var list = new List<Component>();
			for (Transform t = m_Transform; t != null; t = t.m_Parent)
				if (includeInactive || t.gameObject.activeInHierarchy)
					list.AddRange(t.gameObject.m_Components.Where(c => !c.m_Destroyed && type.IsInstanceOfType(c)));
			return list.ToArray();
		}

		public void SendMessage(string methodName, object value = null, SendMessageOptions options = SendMessageOptions.RequireReceiver)
		{
			bool found = false;
			foreach (var c in m_Components.ToArray())
				if (c is MonoBehaviour mb && !c.m_Destroyed) found |= StandIn.Messages.Send(mb, methodName, value);
			if (!found && options == SendMessageOptions.RequireReceiver)
				Debug.LogError("SendMessage " + methodName + " has no receiver!");
		}

		internal IEnumerable<GameObject> SelfAndDescendants()
		{
			yield return this;
			foreach (var ch in m_Transform.m_Children.ToArray())
				foreach (var g in ch.gameObject.SelfAndDescendants()) yield return g;
		}

		internal override void DestroyNow()
		{
			if (m_Destroyed) return;
			// children first, then own components, then detach
			foreach (var ch in m_Transform.m_Children.ToArray()) ch.gameObject.DestroyNow();
			foreach (var c in m_Components.ToArray()) if (!(c is Transform)) StandIn.Player.DestroyComponent(c);
			m_Destroyed = true;
			var p = m_Transform.m_Parent;
			if (p != null) p.m_Children.Remove(m_Transform);
			else StandIn.Player.RemoveRoot(this);
			m_Transform.m_Destroyed = true;
		}
	}
}
