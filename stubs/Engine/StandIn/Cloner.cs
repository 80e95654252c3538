// Part of the engine stand-in: Object.Instantiate (stands in for the engine's clone): hierarchy, components, serialized fields with reference remap.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;
using Object = UnityEngine.Object;

namespace StandIn
{
	internal static class Cloner
	{
		internal static Object Instantiate(Object original, Transform parent, bool worldPositionStays, Vector3? position, Quaternion? rotation)
		{
			if (!Object.Alive(original)) throw new ArgumentException("The Object you want to instantiate is null.");
			var srcGo = original as GameObject ?? (original as Component)?.gameObject;
			if (srcGo == null)
			{
				var copy = original.ShallowCopy();
				if (original is ScriptableObject) { copy = (Object)Activator.CreateInstance(original.GetType(), true); CopyFields(original, copy, new Dictionary<Object, Object>()); }
				copy.name = original.name + "(Clone)";
				return copy;
			}
			var map = new Dictionary<Object, Object>();
			var clone = CloneTree(srcGo, map);
			foreach (var kv in map.ToList())
				if (kv.Key is Component c && !(c is Transform)) CopyFields(c, kv.Value, map);
			clone.name = srcGo.name + "(Clone)";

			var t = clone.m_Transform;
			var src = srcGo.m_Transform;
			bool asset = parent != null && parent.gameObject.m_Asset;
			if (!asset) foreach (var g in clone.SelfAndDescendants()) g.m_Asset = false;
			if (parent != null) { t.m_Parent = parent; parent.m_Children.Add(t); }
			else Player.AddRoot(clone);
			if (position.HasValue) { t.position = position.Value; t.rotation = rotation ?? Quaternion.identity; }
			else if (parent == null || worldPositionStays)
			{
				t.position = src.position; t.rotation = src.rotation;
				if (parent != null) { Vector3 ws = src.lossyScale, ps = parent.lossyScale; t.localScale = new Vector3(ws.x / ps.x, ws.y / ps.y, ws.z / ps.z); }
			}
			Player.Refresh(clone);
			return original is Component oc ? map[oc] : clone;
		}

		static GameObject CloneTree(GameObject src, Dictionary<Object, Object> map)
		{
			var go = new GameObject(src.name, true) { layer = src.layer, tag = src.tag };
			go.m_ActiveSelf = src.m_ActiveSelf;
			map[src] = go;
			RectTransform s = src.m_Transform, d = go.m_Transform;
			map[s] = d;
			d.m_LocalPosition = s.m_LocalPosition; d.m_LocalRotation = s.m_LocalRotation; d.m_LocalScale = s.m_LocalScale;
			d.anchorMin = s.anchorMin; d.anchorMax = s.anchorMax; d.sizeDelta = s.sizeDelta; d.pivot = s.pivot;
			foreach (var c in src.m_Components)
			{
				if (c is Transform || c.m_Destroyed) continue;
				var cc = (Component)Activator.CreateInstance(c.GetType(), true);
				if (c is Behaviour b) ((Behaviour)cc).m_Enabled = b.m_Enabled;
				go.Attach(cc, false);
				map[c] = cc;
			}
			foreach (var ch in s.m_Children)
			{
				var cg = CloneTree(ch.gameObject, map);
				cg.m_Transform.m_Parent = d;
				d.m_Children.Add(cg.m_Transform);
			}
			return go;
		}

		static readonly Type[] s_Stops = { typeof(MonoBehaviour), typeof(Behaviour), typeof(Component), typeof(ScriptableObject), typeof(Object), typeof(object) };

		// Fields the engine serializes: public or [SerializeField], not static/readonly/[NonSerialized], of a serializable type.
		internal static IEnumerable<FieldInfo> SerializedFields(Type type)
		{
			for (var t = type; t != null && Array.IndexOf(s_Stops, t) < 0; t = t.BaseType)
				foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
					if (!f.IsInitOnly && !f.IsNotSerialized && (f.IsPublic || f.IsDefined(typeof(SerializeField), true)) && Serializable(f.FieldType))
						yield return f;
		}

		internal static bool Serializable(Type t)
		{
			if (t.IsPrimitive || t.IsEnum || t == typeof(string) || typeof(Object).IsAssignableFrom(t)) return true;
			if (typeof(Delegate).IsAssignableFrom(t) || t.IsPointer || t.IsInterface) return false;
			if (t.IsArray) return t.GetArrayRank() == 1 && Serializable(t.GetElementType());
			if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) return Serializable(t.GetGenericArguments()[0]);
			// Dictionary fields count as serializable here, so clones get their own copies of
			// them; Unity's serializer skips Dictionary fields.
			if (DictTypes(t) is Type[] kv) return Serializable(kv[0]) && Serializable(kv[1]);
			if (t.IsValueType) return t.Assembly == typeof(Object).Assembly || t.IsSerializable;
			return t.IsSerializable && !t.IsGenericTypeDefinition;
		}

		internal static Type[] DictTypes(Type t)
		{
			for (; t != null; t = t.BaseType)
				if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(Dictionary<,>)) return t.GetGenericArguments();
			return null;
		}

		static void CopyFields(object src, object dst, Dictionary<Object, Object> map, int depth = 0)
		{
			foreach (var f in SerializedFields(src.GetType()))
				f.SetValue(dst, Copy(f.GetValue(src), map, depth));
		}

		static object Copy(object v, Dictionary<Object, Object> map, int depth)
		{
			switch (v)
			{
				// A null field stays null in the clone, while Unity's serializer gives a null
				// field of a serializable plain class, array or list a new empty value.
				case null: return null;
				case Object o: return map.TryGetValue(o, out var m) ? m : o;
				case string _: return v;
			}
			var t = v.GetType();
			if (t.IsPrimitive || t.IsEnum || depth > 10) return v;
			if (t.IsArray)
			{
				var a = (Array)v; var r = Array.CreateInstance(t.GetElementType(), a.Length);
				for (int i = 0; i < a.Length; i++) r.SetValue(Copy(a.GetValue(i), map, depth + 1), i);
				return r;
			}
			if (v is IList list && t.IsGenericType)
			{
				var r = (IList)Activator.CreateInstance(t);
				foreach (var e in list) r.Add(Copy(e, map, depth + 1));
				return r;
			}
			if (v is IDictionary dict)
			{
				var r = (IDictionary)Activator.CreateInstance(t, true);
				foreach (DictionaryEntry e in dict) r[Copy(e.Key, map, depth + 1)] = Copy(e.Value, map, depth + 1);
				return r;
			}
			if (t.IsValueType && t.Assembly == typeof(Object).Assembly) return v;
			var c = Activator.CreateInstance(t, true);
			CopyFields(v, c, map, depth + 1);
			return c;
		}
	}
}
