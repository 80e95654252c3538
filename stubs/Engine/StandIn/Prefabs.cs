// Part of the engine stand-in: the prefab JSON loader (stands in for the engine's serialized prefab and asset files).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Text.Json;
using UnityEngine;
using UnityEngine.Events;
using Object = UnityEngine.Object;

namespace StandIn
{
	public static class Prefabs
	{
		// A new empty asset root; children parented under it are assets too.
		public static GameObject NewAsset(string name) => new GameObject(name, true);

		// A Resources/AssetBundle file: a prefab, a ScriptableObject {"type","fields"} or a fresh asset {"new": kind}.
		internal static Object LoadAsset(JsonElement e)
		{
			if (e.TryGetProperty("new", out var kind)) return Assets.CreateNew(kind.GetString(), e);
			if (!e.TryGetProperty("type", out var typeName)) return LoadGameObject(e);
			var type = FindType(typeName.GetString());
			var so = (ScriptableObject)Activator.CreateInstance(type, true);
			if (e.TryGetProperty("name", out var n)) so.name = n.GetString();
			if (e.TryGetProperty("fields", out var fields)) SetFields(so, fields, null);
			Messages.Call(so, "Awake");
			Messages.Call(so, "OnEnable");
			return so;
		}

		internal static GameObject LoadGameObject(JsonElement e)
		{
			var pending = new List<(Component, JsonElement)>();
			var root = Build(e, null, pending);
			foreach (var (c, fields) in pending) SetFields(c, fields, root);
			return root;
		}

		static GameObject Build(JsonElement e, Transform parent, List<(Component, JsonElement)> pending)
		{
			var go = new GameObject(Str(e, "name") ?? "GameObject", true);
			var t = (RectTransform)go.transform;
			if (parent != null) { t.m_Parent = parent; parent.m_Children.Add(t); }
			if (e.TryGetProperty("active", out var a)) go.m_ActiveSelf = a.GetBoolean();
			if (e.TryGetProperty("layer", out var l)) go.layer = l.ValueKind == JsonValueKind.Number ? l.GetInt32() : LayerMask.NameToLayer(l.GetString());
			if (Str(e, "tag") is string tag) go.tag = tag;
			if (e.TryGetProperty("position", out var p)) t.localPosition = (Vector3)Read(p, typeof(Vector3), null);
			if (e.TryGetProperty("scale", out var s)) t.localScale = s.ValueKind == JsonValueKind.Number ? Vector3.one * s.GetSingle() : (Vector3)Read(s, typeof(Vector3), null);
			if (e.TryGetProperty("size", out var sz)) t.sizeDelta = (Vector2)Read(sz, typeof(Vector2), null);
			if (e.TryGetProperty("anchored", out var an)) t.anchoredPosition = (Vector2)Read(an, typeof(Vector2), null);
			if (e.TryGetProperty("components", out var comps))
				foreach (var ce in comps.EnumerateArray())
				{
					var type = FindType(ce.GetProperty("type").GetString());
					var c = go.AddComponent(type);
					if (ce.TryGetProperty("enabled", out var en) && c is Behaviour b) b.m_Enabled = en.GetBoolean();
					if (ce.TryGetProperty("fields", out var f)) pending.Add((c, f));
				}
			if (e.TryGetProperty("children", out var ch))
				foreach (var ce in ch.EnumerateArray()) Build(ce, t, pending);
			return go;
		}

		static string Str(JsonElement e, string name) => e.TryGetProperty(name, out var v) && v.ValueKind == JsonValueKind.String ? v.GetString() : null;

		// "type" names: full name first, else a unique simple name, across all loaded assemblies.
		static readonly Dictionary<string, Type> s_Types = new Dictionary<string, Type>();
		internal static Type FindType(string name)
		{
			lock (s_Types)
			{
				if (s_Types.TryGetValue(name, out var t)) return t;
				for (int pass = 0; pass < 3; pass++)
				{
					var all = AppDomain.CurrentDomain.GetAssemblies().SelectMany(asm => { try { return asm.GetTypes(); } catch (ReflectionTypeLoadException x) { return x.Types.Where(y => y != null); } }).ToList();
					t = all.FirstOrDefault(x => x.FullName == name);
					if (t != null) return s_Types[name] = t;
					var simple = all.Where(x => x.Name == name && typeof(Object).IsAssignableFrom(x)).ToList();
					if (simple.Count == 0) simple = all.Where(x => x.Name == name).ToList();
					if (simple.Count > 1) throw new ArgumentException("Prefab JSON: type '" + name + "' is ambiguous");
					if (simple.Count == 1) return s_Types[name] = simple[0];
					// not loaded yet: load what the loaded assemblies reference, then look again
					foreach (var asm in AppDomain.CurrentDomain.GetAssemblies())
						foreach (var r in asm.GetReferencedAssemblies())
							try { Assembly.Load(r); } catch (Exception) { }
				}
				throw new ArgumentException("Prefab JSON: type '" + name + "' not found");
			}
		}

		const BindingFlags All = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;

		static void SetFields(object target, JsonElement fields, GameObject root)
		{
			foreach (var p in fields.EnumerateObject())
			{
				// Any matching field is set here, even a private one without SerializeField, and a
				// writable property is used when no field matches. Unity's asset loading assigns
				// only serialized fields and runs no property setters.
				var f = FindField(target.GetType(), p.Name);
				if (f != null)
				{
					if (typeof(UnityEventBase).IsAssignableFrom(f.FieldType)) { ReadEvent(f, target, p.Value, root); continue; }
					f.SetValue(target, Read(p.Value, f.FieldType, root));
					continue;
				}
				var prop = target.GetType().GetProperty(p.Name, All);
				if (prop?.CanWrite != true) throw new ArgumentException("Prefab JSON: " + target.GetType().Name + " has no field '" + p.Name + "'");
				prop.SetValue(target, Read(p.Value, prop.PropertyType, root));
			}
		}

		static FieldInfo FindField(Type type, string name)
		{
			for (var t = type; t != null; t = t.BaseType)
			{
				var f = t.GetField(name, All | BindingFlags.DeclaredOnly);
				if (f != null) return f;
			}
			return null;
		}

		static void ReadEvent(FieldInfo f, object target, JsonElement list, GameObject root)
		{
			var ev = (UnityEventBase)f.GetValue(target);
			if (ev == null) f.SetValue(target, ev = (UnityEventBase)Activator.CreateInstance(f.FieldType, true));
			foreach (var call in list.EnumerateArray())
			{
				var tgt = Ref(root, call.GetProperty("target").GetString(), typeof(Object));
				JsonElement? arg = call.TryGetProperty("arg", out var a) ? a : (JsonElement?)null;
				ev.AddPersistentJson(tgt, call.GetProperty("method").GetString(), arg?.Clone());
			}
		}

		// "Child/Path#Type" inside the prefab ("" the root).
		static Object Ref(GameObject root, string path, Type want)
		{
			string typeName = null;
			int hash = path.IndexOf('#');
			if (hash >= 0) { typeName = path.Substring(hash + 1); path = path.Substring(0, hash); }
			var t = path.Length == 0 ? root.transform : root.transform.Find(path);
			if (t == null) throw new ArgumentException("Prefab JSON: no object at '" + path + "' under " + root.name);
			var go = t.gameObject;
			if (typeName != null)
			{
				var c = go.m_Components.FirstOrDefault(x => x.GetType().Name == typeName || x.GetType().FullName == typeName);
				if (c == null) throw new ArgumentException("Prefab JSON: no " + typeName + " at '" + path + "'");
				return c;
			}
			if (want == typeof(GameObject) || want == typeof(Object)) return go;
			return go.GetComponent(want);
		}

		internal static object Read(JsonElement v, Type t, GameObject root)
		{
			if (v.ValueKind == JsonValueKind.Null) return null;
			if (v.ValueKind == JsonValueKind.Object)
			{
				if (v.TryGetProperty("ref", out var r)) return Ref(root, r.GetString(), t);
				if (v.TryGetProperty("res", out var res)) return Resources.As(Resources.Load(res.GetString()), t);
				if (v.TryGetProperty("new", out var kind)) return Resources.As(Assets.CreateNew(kind.GetString(), v.Clone()), t);
				if (Cloner.DictTypes(t) is Type[] kv)
				{
					var d = (IDictionary)Activator.CreateInstance(t, true);
					foreach (var p in v.EnumerateObject()) d[Convert(p.Name, kv[0])] = Read(p.Value, kv[1], root);
					return d;
				}
				var o = Activator.CreateInstance(t, true);
				SetFields(o, v, root);
				return o;
			}
			if (v.ValueKind == JsonValueKind.Array)
			{
				var items = v.EnumerateArray().ToList();
				if (t.IsArray)
				{
					var a = Array.CreateInstance(t.GetElementType(), items.Count);
					for (int i = 0; i < items.Count; i++) a.SetValue(Read(items[i], t.GetElementType(), root), i);
					return a;
				}
				if (typeof(IList).IsAssignableFrom(t) && t.IsGenericType)
				{
					var l = (IList)Activator.CreateInstance(t);
					foreach (var i in items) l.Add(Read(i, t.GetGenericArguments()[0], root));
					return l;
				}
				var f = items.Select(i => i.GetSingle()).ToArray();
				float F(int i, float d = 0) => i < f.Length ? f[i] : d;
				if (t == typeof(Vector2)) return new Vector2(F(0), F(1));
				if (t == typeof(Vector3)) return new Vector3(F(0), F(1), F(2));
				if (t == typeof(Vector4)) return new Vector4(F(0), F(1), F(2), F(3));
				if (t == typeof(Color)) return new Color(F(0), F(1), F(2), F(3, 1));
				if (t == typeof(Color32)) return new Color32((byte)F(0), (byte)F(1), (byte)F(2), (byte)F(3, 255));
				if (t == typeof(Rect)) return new Rect(F(0), F(1), F(2), F(3));
				if (t == typeof(Quaternion)) return Quaternion.Euler(F(0), F(1), F(2));
				throw new ArgumentException("Prefab JSON: an array can't be a " + t.Name);
			}
			if (v.ValueKind == JsonValueKind.String) return Convert(v.GetString(), t);
			if (v.ValueKind == JsonValueKind.True || v.ValueKind == JsonValueKind.False) return v.GetBoolean();
			if (t.IsEnum) return Enum.ToObject(t, v.GetInt64());
			if (t == typeof(LayerMask)) return (LayerMask)v.GetInt32();
			return System.Convert.ChangeType(v.GetDouble(), Nullable.GetUnderlyingType(t) ?? (t == typeof(object) ? typeof(double) : t), CultureInfo.InvariantCulture);
		}

		static object Convert(string s, Type t)
		{
			if (t == typeof(string) || t == typeof(object)) return s;
			if (t.IsEnum) return Enum.Parse(t, s.Replace('|', ','), true);
			return System.Convert.ChangeType(s, t, CultureInfo.InvariantCulture);
		}

		internal static void Reset() { Resources.s_Cache.Clear(); }
	}
}
