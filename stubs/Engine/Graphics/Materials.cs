// Part of the engine stand-in (a stand-in, not the engine): Material (a named property store), Shader,
// Font, GL (no-op) and the UnityEngine.Rendering names the scripts import. Nothing is drawn.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public class Shader : Object
	{
		public int maximumLOD = -1;
		/// <summary>Any name gives a shader of that name (there are no shader assets here).</summary>
		public static Shader Find(string name) { return new Shader { name = name }; }
		public static int PropertyToID(string name) { return name.GetHashCode(); }
	}

	public class Material : Object
	{
		[NonSerialized] Dictionary<string, object> m_Props = new Dictionary<string, object>();
		[NonSerialized] HashSet<string> m_Keywords = new HashSet<string>();
		public Shader shader;
		public int renderQueue = -1;

		internal Material() { }
		public Material(Shader shader) { this.shader = shader; }
		public Material(Material source) { CopyPropertiesFromMaterial(source); shader = source.shader; renderQueue = source.renderQueue; name = source.name; }

		Dictionary<string, object> Props => m_Props ??= new Dictionary<string, object>();
		T Get<T>(string n, T def) { return Props.TryGetValue(n, out var v) && v is T t ? t : def; }

		public Color color { get => GetColor("_Color"); set => SetColor("_Color", value); }
		public Texture mainTexture { get => GetTexture("_MainTex"); set => SetTexture("_MainTex", value); }
		public Vector2 mainTextureScale { get => GetTextureScale("_MainTex"); set => SetTextureScale("_MainTex", value); }
		public Vector2 mainTextureOffset { get => GetTextureOffset("_MainTex"); set => SetTextureOffset("_MainTex", value); }
		public string[] shaderKeywords { get { var k = new string[(m_Keywords ??= new HashSet<string>()).Count]; m_Keywords.CopyTo(k); return k; } set => m_Keywords = new HashSet<string>(value ?? new string[0]); }

		public bool HasProperty(string n) { return Props.ContainsKey(n); }
		public void SetFloat(string n, float v) { Props[n] = v; }
		public float GetFloat(string n) { return Get(n, 0f); }
		public void SetInt(string n, int v) { Props[n] = (float)v; }
		public int GetInt(string n) { return (int)Get(n, 0f); }
		public void SetColor(string n, Color v) { Props[n] = v; }
		public Color GetColor(string n) { return Get(n, Color.white); }
		public void SetVector(string n, Vector4 v) { Props[n] = v; }
		public Vector4 GetVector(string n) { return Get(n, new Vector4(0, 0, 0, 0)); }
		public void SetTexture(string n, Texture v) { Props[n] = v; }
		public Texture GetTexture(string n) { var t = Get<Texture>(n, null); return t != null ? t : null; }
		public void SetTextureScale(string n, Vector2 v) { Props[n + "_ST.scale"] = v; }
		public Vector2 GetTextureScale(string n) { return Get(n + "_ST.scale", new Vector2(1, 1)); }
		public void SetTextureOffset(string n, Vector2 v) { Props[n + "_ST.offset"] = v; }
		public Vector2 GetTextureOffset(string n) { return Get(n + "_ST.offset", new Vector2(0, 0)); }
		public void EnableKeyword(string k) { (m_Keywords ??= new HashSet<string>()).Add(k); }
		public void DisableKeyword(string k) { (m_Keywords ??= new HashSet<string>()).Remove(k); }
		public bool IsKeywordEnabled(string k) { return (m_Keywords ??= new HashSet<string>()).Contains(k); }
		public void CopyPropertiesFromMaterial(Material mat)
		{
			m_Props = new Dictionary<string, object>(mat.Props);
			m_Keywords = new HashSet<string>(mat.m_Keywords ?? new HashSet<string>());
		}
	}

	public class Font : Object
	{
		public Font() { }
		public Font(string name) { this.name = name; }
		public bool dynamic => true;
		public int fontSize;
	}

	/// <summary>No renderer: GL calls do nothing.</summary>
	public static class GL
	{
		public static void Clear(bool clearDepth, bool clearColor, Color backgroundColor, float depth = 1f) { }
		public static void Flush() { }
	}
}

namespace UnityEngine.Rendering
{
	public enum ShadowCastingMode { Off, On, TwoSided, ShadowsOnly }
	public enum CompareFunction { Disabled, Never, Less, Equal, LessEqual, Greater, NotEqual, GreaterEqual, Always }
}
