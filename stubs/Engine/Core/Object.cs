// Part of the engine stand-in (stands in for UnityEngine.Object): fake null, Destroy, Instantiate, Find.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	public class Object
	{
		static int s_NextId;
		int m_InstanceID = System.Threading.Interlocked.Increment(ref s_NextId);
		internal bool m_Destroyed;
		string m_Name = "";
		public virtual string name { get => m_Name; set => m_Name = value ?? ""; }
		public int GetInstanceID() => m_InstanceID;

		internal static bool Alive(Object o) => (object)o != null && !o.m_Destroyed;
		public static implicit operator bool(Object o) => Alive(o);
		public static bool operator ==(Object a, Object b)
		{
			bool an = !Alive(a), bn = !Alive(b);
			if (an || bn) return an && bn;
			return ReferenceEquals(a, b);
		}
		public static bool operator !=(Object a, Object b) => !(a == b);
		public override bool Equals(object o) => o is Object u ? this == u : (o == null && !Alive(this));
		public override int GetHashCode() => m_InstanceID;
		public override string ToString() => Alive(this) ? name + " (" + GetType().FullName + ")" : "null";

		public static void Destroy(Object obj) => Destroy(obj, 0f);
		public static void Destroy(Object obj, float t)
		{
			if (!Alive(obj)) return;
			StandIn.Player.ScheduleDestroy(obj, t);
		}
		public static void DestroyImmediate(Object obj) => DestroyImmediate(obj, false);
		/// <summary>
		/// allowDestroyingAssets is ignored in this stub, so an asset is destroyed like any other
		/// object, unlike Unity, which refuses to destroy an asset and logs an error unless the
		/// argument is true.
		/// </summary>
		public static void DestroyImmediate(Object obj, bool allowDestroyingAssets) { if (Alive(obj)) obj.DestroyNow(); }
		internal virtual void DestroyNow() { m_Destroyed = true; }
		internal Object ShallowCopy() { var o = (Object)MemberwiseClone(); o.m_InstanceID = System.Threading.Interlocked.Increment(ref s_NextId); return o; }

		public static void DontDestroyOnLoad(Object target)
		{
			var go = target as GameObject ?? (target as Component)?.gameObject;
			if (!Alive(go)) return;
			go.transform.root.gameObject.m_DontDestroy = true;
		}

		public static T Instantiate<T>(T original, Transform parent) where T : Object => (T)StandIn.Cloner.Instantiate(original, parent, false, null, null);
		public static T Instantiate<T>(T original, Transform parent, bool worldPositionStays) where T : Object => (T)StandIn.Cloner.Instantiate(original, parent, worldPositionStays, null, null);
		public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object => (T)StandIn.Cloner.Instantiate(original, null, false, position, rotation);

		public static T FindObjectOfType<T>() where T : Object => (T)FindObjectOfType(typeof(T));
		public static Object FindObjectOfType(Type type) => FindObjectsOfType(type).FirstOrDefault();
		public static T[] FindObjectsOfType<T>() where T : Object => FindObjectsOfType(typeof(T)).Cast<T>().ToArray();
		// Active scene objects only, as the engine does.
		public static Object[] FindObjectsOfType(Type type)
		{
			var list = new List<Object>();
			foreach (var root in StandIn.Player.Roots)
				foreach (var go in root.SelfAndDescendants())
				{
					if (!go.activeInHierarchy) continue;
					if (type.IsAssignableFrom(typeof(GameObject))) list.Add(go);
					foreach (var c in go.m_Components)
						if (type.IsInstanceOfType(c)) list.Add(c);
				}
			return list.ToArray();
		}
	}
}
