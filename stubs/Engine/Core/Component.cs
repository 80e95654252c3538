// Part of the engine stand-in (stands in for Unity's Component, Behaviour, MonoBehaviour and ScriptableObject).
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	public class Component : Object
	{
		internal GameObject m_GameObject;
		internal bool m_Awoken, m_EnabledCalled;
		public GameObject gameObject => m_GameObject;
		public Transform transform => m_GameObject?.m_Transform;
		public override string name { get => m_GameObject != null ? m_GameObject.name : base.name; set { if (m_GameObject != null) m_GameObject.name = value; else base.name = value; } }
		public string tag { get => m_GameObject.tag; set => m_GameObject.tag = value; }
		public bool CompareTag(string t) => m_GameObject.CompareTag(t);

		public Component GetComponent(Type type) => m_GameObject.GetComponent(type);
		public T GetComponent<T>() => m_GameObject.GetComponent<T>();
		public Component GetComponent(string type) => m_GameObject.GetComponent(type);
		public bool TryGetComponent<T>(out T component) => m_GameObject.TryGetComponent(out component);
		public Component[] GetComponents(Type type) => m_GameObject.GetComponents(type);
		public T[] GetComponents<T>() => m_GameObject.GetComponents<T>();
		public void GetComponents<T>(List<T> result) => m_GameObject.GetComponents(result);
		public Component GetComponentInChildren(Type type, bool includeInactive = false) => m_GameObject.GetComponentInChildren(type, includeInactive);
		public T GetComponentInChildren<T>(bool includeInactive = false) => m_GameObject.GetComponentInChildren<T>(includeInactive);
		public Component[] GetComponentsInChildren(Type type, bool includeInactive = false) => m_GameObject.GetComponentsInChildren(type, includeInactive);
		public T[] GetComponentsInChildren<T>(bool includeInactive = false) => m_GameObject.GetComponentsInChildren<T>(includeInactive);
		public void GetComponentsInChildren<T>(bool includeInactive, List<T> result) => m_GameObject.GetComponentsInChildren(includeInactive, result);
		public void GetComponentsInChildren<T>(List<T> result) => m_GameObject.GetComponentsInChildren(result);
		public Component GetComponentInParent(Type type) => m_GameObject.GetComponentInParent(type);
		public T GetComponentInParent<T>() => m_GameObject.GetComponentInParent<T>();
		public T[] GetComponentsInParent<T>(bool includeInactive = false) => m_GameObject.GetComponentsInParent<T>(includeInactive);
		public void SendMessage(string methodName, object value = null, SendMessageOptions options = SendMessageOptions.RequireReceiver) => m_GameObject.SendMessage(methodName, value, options);
		public void SendMessage(string methodName, SendMessageOptions options) => m_GameObject.SendMessage(methodName, null, options);
		public void BroadcastMessage(string methodName, object value = null, SendMessageOptions options = SendMessageOptions.RequireReceiver) => m_GameObject.BroadcastMessage(methodName, value, options);

		internal override void DestroyNow()
		{
			if (m_Destroyed) return;
			if (this is Transform) { m_GameObject.DestroyNow(); return; }
			StandIn.Player.DestroyComponent(this);
		}
	}

	public class Behaviour : Component
	{
		internal bool m_Enabled = true;
		public bool enabled
		{
			get => m_Enabled;
			set { if (m_Enabled == value) return; m_Enabled = value; if (m_GameObject != null) StandIn.Player.RefreshComponent(this); }
		}
		public bool isActiveAndEnabled => this is MonoBehaviour ? m_EnabledCalled && !m_Destroyed : m_Enabled && !m_Destroyed && m_GameObject != null && m_GameObject.IsLive;
	}

	public class MonoBehaviour : Behaviour
	{
		internal bool m_Started;
		public bool useGUILayout { get; set; } = true;
		public static void print(object message) => Debug.Log(message);

		public Coroutine StartCoroutine(IEnumerator routine)
		{
			if (routine == null) throw new NullReferenceException("routine is null");
			if (!m_GameObject.activeInHierarchy || m_GameObject.m_Asset)
			{
				Debug.LogError("Coroutine couldn't be started because the the game object '" + name + "' is inactive!");
				return null;
			}
			return StandIn.Player.StartCoroutine(this, routine);
		}
		public Coroutine StartCoroutine(string methodName) => StartCoroutine(methodName, null);
		public Coroutine StartCoroutine(string methodName, object value)
		{
			var m = StandIn.Messages.Find(GetType(), methodName, value != null ? 1 : 0);
			var e = m?.Invoke(this, value != null ? new[] { value } : null) as IEnumerator;
			if (e == null) { Debug.LogError("Coroutine '" + methodName + "' couldn't be started!"); return null; }
			var c = StartCoroutine(e);
			if (c != null) c.m_Method = methodName;
			return c;
		}
		public void StopCoroutine(Coroutine routine) { if (routine != null) StandIn.Player.StopCoroutines(this, c => c == routine); }
		public void StopCoroutine(IEnumerator routine) { if (routine != null) StandIn.Player.StopCoroutines(this, c => c.m_Routine == routine); }
		public void StopCoroutine(string methodName) => StandIn.Player.StopCoroutines(this, c => c.m_Method == methodName);
		public void StopAllCoroutines() => StandIn.Player.StopCoroutines(this, c => true);

		public void Invoke(string methodName, float time) => StandIn.Player.AddInvoke(this, methodName, time, -1);
		public void InvokeRepeating(string methodName, float time, float repeatRate) => StandIn.Player.AddInvoke(this, methodName, time, repeatRate);
		public void CancelInvoke() => StandIn.Player.CancelInvoke(this, null);
		public void CancelInvoke(string methodName) => StandIn.Player.CancelInvoke(this, methodName);
		public bool IsInvoking() => StandIn.Player.IsInvoking(this, null);
		public bool IsInvoking(string methodName) => StandIn.Player.IsInvoking(this, methodName);
	}

	public class ScriptableObject : Object
	{
		protected ScriptableObject() { }
		public static T CreateInstance<T>() where T : ScriptableObject => (T)CreateInstance(typeof(T));
		public static ScriptableObject CreateInstance(Type type)
		{
			var so = (ScriptableObject)Activator.CreateInstance(type, true);
			so.name = "";
			StandIn.Messages.Call(so, "Awake");
			StandIn.Messages.Call(so, "OnEnable");
			return so;
		}
		internal override void DestroyNow()
		{
			if (m_Destroyed) return;
			StandIn.Messages.Call(this, "OnDisable");
			StandIn.Messages.Call(this, "OnDestroy");
			m_Destroyed = true;
		}
	}
}
