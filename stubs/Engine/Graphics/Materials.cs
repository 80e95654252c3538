// Part of the engine stand-in (a stand-in, not the engine): Material (a named property store), Shader,
// Font, GL (no-op) and the UnityEngine.Rendering names the scripts import. Nothing is drawn.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public class Shader : Object
	{
		/// <summary>Any name gives a shader of that name (there are no shader assets here).</summary>
		public static Shader Find(string name) { return new Shader { name = name }; }
	}

	public class Material : Object
	{
		[NonSerialized] Dictionary<string, object> m_Props = new Dictionary<string, object>();

		internal Material() { }
		public Material(Shader shader) { }
		public Material(Material source) { CopyPropertiesFromMaterial(source); name = source.name; }

		Dictionary<string, object> Props => m_Props ??= new Dictionary<string, object>();
		T Get<T>(string n, T def) { return Props.TryGetValue(n, out var v) && v is T t ? t : def; }

		public Color color { get => GetColor("_Color"); set => SetColor("_Color", value); }
		public Texture mainTexture { get => GetTexture("_MainTex"); set => SetTexture("_MainTex", value); }
		public Vector2 mainTextureScale { get => GetTextureScale("_MainTex"); set => SetTextureScale("_MainTex", value); }

		public void SetFloat(string n, float v) { Props[n] = v; }
		public float GetFloat(string n) { return Get(n, 0f); }
		public void SetColor(string n, Color v) { Props[n] = v; }
		public Color GetColor(string n) { return Get(n, Color.white); }
		public void SetVector(string n, Vector4 v) { Props[n] = v; }
		public void SetTexture(string n, Texture v) { Props[n] = v; }
		public Texture GetTexture(string n) { var t = Get<Texture>(n, null); return t != null ? t : null; }
		public void SetTextureScale(string n, Vector2 v) { Props[n + "_ST.scale"] = v; }
		public Vector2 GetTextureScale(string n) { return Get(n + "_ST.scale", new Vector2(1, 1)); }
		public void CopyPropertiesFromMaterial(Material mat)
		{
			m_Props = new Dictionary<string, object>(mat.Props);
		}
	}

	public class Font : Object
	{
	}

	/// <summary>No renderer: GL calls do nothing.</summary>
	public static class GL
	{
		public static void Clear(bool clearDepth, bool clearColor, Color backgroundColor, float depth = 1f) { }
	}
}

namespace UnityEngine.Rendering
{
	public enum ShadowCastingMode { Off, On, TwoSided, ShadowsOnly }
}
