// Part of the engine stand-in (a stand-in, not the engine): fresh assets for prefab JSON
// {"new": "Material"|"Texture2D"|"Mesh"|"Sprite"|"AnimationClip", ...} — blank placeholders unless the spec
// gives "name", "size": [w, h], "format", "vertices": [[x, y, z], ...], "triangles": [...], "pixelsPerUnit",
// "length" (seconds) or "shader".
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
			var size = P("size")?.EnumerateArray().Select(e => e.GetInt32()).ToArray() ?? new[] { 4, 4 };
			UnityEngine.Object o;
			switch (kind)
			{
				case "Material": o = new Material(Shader.Find(S("shader") ?? "Standard")); break;
				case "Texture2D":
					o = new Texture2D(size[0], size[1], S("format") != null ? Enum.Parse<TextureFormat>(S("format")) : TextureFormat.RGBA32, false);
					break;
				case "Sprite":
					var tex = new Texture2D(size[0], size[1], TextureFormat.RGBA32, false);
					o = Sprite.Create(tex, new Rect(0, 0, size[0], size[1]), new Vector2(0.5f, 0.5f), P("pixelsPerUnit")?.GetSingle() ?? 100f);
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
