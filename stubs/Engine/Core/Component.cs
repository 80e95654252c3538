// Part of the engine stand-in (stands in for Unity's Component, Behaviour, MonoBehaviour and ScriptableObject).
using System;
using System.Collections;

namespace UnityEngine
{
	public class Component : Object
	{
		internal GameObject m_GameObject;
		internal bool m_Awoken, m_EnabledCalled;
		public GameObject gameObject => m_GameObject;
		public Transform transform => m_GameObject?.m_Transform;
		public override string name { get => m_GameObject != null ? m_GameObject.name : base.name; set { if (m_GameObject != null) m_GameObject.name = value; else base.name = value; } }
		public bool CompareTag(string t) => m_GameObject.CompareTag(t);

		public T GetComponent<T>() => m_GameObject.GetComponent<T>();
		public T GetComponentInParent<T>() => m_GameObject.GetComponentInParent<T>();

		internal override void DestroyNow()
		{
			if (m_Destroyed) return;
			// Destroying the Transform destroys its whole object here, where Unity refuses with an
			// error and asks for the object itself to be destroyed.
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

		public void Invoke(string methodName, float time) => StandIn.Player.AddInvoke(this, methodName, time, -1);
	}

	public class ScriptableObject : Object
	{
		protected ScriptableObject() { }
		internal override void DestroyNow()
		{
			if (m_Destroyed) return;
			StandIn.Messages.Call(this, "OnDisable");
			StandIn.Messages.Call(this, "OnDestroy");
			m_Destroyed = true;
		}
	}
}
