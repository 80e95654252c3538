// Part of the engine stand-in (a stand-in, not the engine): fresh assets for prefab JSON
// {"new": "Material"|"Texture2D"|"Mesh"|"AnimationClip", ...} — blank placeholders unless the spec
// gives "name", "vertices": [[x, y, z], ...], "triangles": [...] or "length" (seconds).
using System;
using System.Linq;
using System.Text.Json;
using UnityEngine;

namespace StandIn
{
	internal static class Assets
	{
		internal static UnityEngine.Object CreateNew(string kind, JsonElement spec)
		{
			string S(string key) => spec.ValueKind == JsonValueKind.Object && spec.TryGetProperty(key, out var v) && v.ValueKind == JsonValueKind.String ? v.GetString() : null;
			JsonElement? P(string key) => spec.ValueKind == JsonValueKind.Object && spec.TryGetProperty(key, out var v) ? v : (JsonElement?)null;
			UnityEngine.Object o;
			switch (kind)
			{
				case "Material": o = new Material(Shader.Find("Standard")); break;
				case "Texture2D":
					o = new Texture2D(4, 4, TextureFormat.RGBA32, false);
					break;
				case "Mesh":
					var mesh = new Mesh();
					var vs = P("vertices");
					if (vs != null) mesh.vertices = vs.Value.EnumerateArray().Select(v => { var a = v.EnumerateArray().Select(e => e.GetSingle()).ToArray(); return new Vector3(a[0], a[1], a.Length > 2 ? a[2] : 0f); }).ToArray();
					var ts = P("triangles");
					if (ts != null) mesh.triangles = ts.Value.EnumerateArray().Select(e => e.GetInt32()).ToArray();
					o = mesh;
					break;
				case "AnimationClip": o = new AnimationClip { length = P("length")?.GetSingle() ?? 0f }; break;
				default: throw new ArgumentException("StandIn.Assets: unknown asset kind " + kind);
			}
			o.name = S("name") ?? "";
			return o;
		}
	}
}
