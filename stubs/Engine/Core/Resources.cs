// Part of the engine stand-in (stands in for Unity's Resources and AssetBundle): prefab JSON files beside the program.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json;

namespace UnityEngine
{
	public class ResourceRequest : AsyncOperation
	{
		internal Object m_Asset;
		public Object asset => m_Asset;
	}

	public class AssetBundleRequest : ResourceRequest
	{
	}

	public class AssetBundleCreateRequest : AsyncOperation
	{
		public AssetBundle assetBundle { get; internal set; }
	}

	public static class Resources
	{
		internal static readonly Dictionary<string, Object> s_Cache = new Dictionary<string, Object>();

		public static Object Load(string path)
		{
			if (s_Cache.TryGetValue(path, out var o) && Object.Alive(o)) return o;
			var file = Path.Combine(AppContext.BaseDirectory, "Resources", path + ".json");
			if (!File.Exists(file)) return null;
			using (var doc = JsonDocument.Parse(File.ReadAllText(file)))
			{
				o = StandIn.Prefabs.LoadAsset(doc.RootElement);
				if (string.IsNullOrEmpty(o.name)) o.name = Path.GetFileName(path);
			}
			return s_Cache[path] = o;
		}
		public static T Load<T>(string path) where T : Object => (T)As(Load(path), typeof(T));
		internal static Object As(Object asset, Type type)
		{
			if (asset == null || type.IsInstanceOfType(asset)) return asset;
			if (asset is GameObject g && typeof(Component).IsAssignableFrom(type)) return g.GetComponent(type);
			return null;
		}

		// Scene objects of the type, inactive ones included, as an array of that type.
		public static Object[] FindObjectsOfTypeAll(Type type)
		{
			// Only objects under the player's roots are gathered, so loaded assets such as prefabs
			// are left out, unlike Unity, whose FindObjectsOfTypeAll returns loaded assets too.
			var found = new List<Object>();
			foreach (var root in StandIn.Player.Roots)
				foreach (var go in root.SelfAndDescendants())
				{
					if (type.IsInstanceOfType(go)) found.Add(go);
					found.AddRange(go.m_Components.Where(type.IsInstanceOfType));
				}
			var arr = Array.CreateInstance(type, found.Count);
			for (int i = 0; i < found.Count; i++) arr.SetValue(found[i], i);
			return (Object[])arr;
		}

		public static AsyncOperation UnloadUnusedAssets()
		{
			var op = new AsyncOperation(); // nothing to unload here
			// The operation is already done when it is returned here, while Unity's finishes over
			// later frames.
			op.Complete();
			return op;
		}
	}

	public class AssetBundle : Object
	{
		readonly Dictionary<string, JsonElement> m_Assets = new Dictionary<string, JsonElement>();
		readonly Dictionary<string, Object> m_LoadedAssets = new Dictionary<string, Object>();
		AssetBundle() { }

		public static AssetBundle LoadFromFile(string path)
		{
			if (!File.Exists(path)) { Debug.LogError("Unable to open archive file: " + path); return null; }
			return FromBytes(File.ReadAllBytes(path), Path.GetFileName(path));
		}
		public static AssetBundle LoadFromMemory(byte[] binary) => FromBytes(binary, "memory");

		/// <summary>
		/// Loading the same bytes twice gives two separate bundles in this stub, while Unity
		/// refuses a bundle whose contents are already loaded, logs an error and returns null.
		/// </summary>
		static AssetBundle FromBytes(byte[] bytes, string name)
		{
			try
			{
				using var doc = JsonDocument.Parse(bytes);
				var b = new AssetBundle { name = name };
				foreach (var p in doc.RootElement.GetProperty("assets").EnumerateObject()) b.m_Assets[p.Name] = p.Value.Clone();
				return b;
			}
			catch (Exception e) when (e is JsonException || e is KeyNotFoundException || e is InvalidOperationException)
			{
				Debug.LogError("Failed to decompress data for the AssetBundle '" + name + "'.");
				return null;
			}
		}

		public static AssetBundleCreateRequest LoadFromFileAsync(string path) => Later(() => LoadFromFile(path));
		public static AssetBundleCreateRequest LoadFromMemoryAsync(byte[] binary) => Later(() => LoadFromMemory(binary));
		static AssetBundleCreateRequest Later(Func<AssetBundle> load)
		{
			var r = new AssetBundleCreateRequest();
			StandIn.Player.NextFrame(() => { r.assetBundle = load(); r.Complete(); });
			return r;
		}

		public string[] GetAllAssetNames() => m_Assets.Keys.ToArray();

		public Object LoadAsset(string name, Type type)
		{
			if (m_Destroyed || !m_Assets.TryGetValue(name, out var e)) return null;
			if (!m_LoadedAssets.TryGetValue(name, out var o) || !Alive(o))
			{
				o = StandIn.Prefabs.LoadAsset(e);
				if (string.IsNullOrEmpty(o.name)) o.name = Path.GetFileNameWithoutExtension(name);
				m_LoadedAssets[name] = o;
			}
			return Resources.As(o, type);
		}

		public AssetBundleRequest LoadAssetAsync<T>(string name) where T : Object => LoadAssetAsync(name, typeof(T));
		public AssetBundleRequest LoadAssetAsync(string name, Type type)
		{
			var r = new AssetBundleRequest();
			StandIn.Player.NextFrame(() => { r.m_Asset = LoadAsset(name, type); r.Complete(); });
			return r;
		}

		public void Unload(bool unloadAllLoadedObjects)
		{
			if (unloadAllLoadedObjects) foreach (var o in m_LoadedAssets.Values) DestroyImmediate(o);
			m_LoadedAssets.Clear();
			m_Destroyed = true;
		}
	}
}
