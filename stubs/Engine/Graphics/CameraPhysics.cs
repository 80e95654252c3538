// Part of the engine stand-in (a stand-in, not the engine): Camera (orthographic projection only; Render
// draws nothing), Ray, RaycastHit, Collider/MeshCollider and Physics.SphereCastAll over mesh colliders.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	public class Camera : Behaviour
	{
		public bool orthographic = true;
		public float orthographicSize = 5f;
		public float nearClipPlane = 0.3f;
		public RenderTexture targetTexture;

		/// <summary>The first enabled camera tagged MainCamera in the live scenes.</summary>
		public static Camera main => StandIn.Player.Roots.SelectMany(r => r.GetComponentsInChildren<Camera>())
			.FirstOrDefault(c => c.enabled && c.gameObject.activeInHierarchy && c.CompareTag("MainCamera"));

		public int pixelWidth => targetTexture != null ? targetTexture.width : Screen.width;
		public int pixelHeight => targetTexture != null ? targetTexture.height : Screen.height;
		public float aspect => (float)pixelWidth / pixelHeight;

		/// <summary>No renderer: nothing is drawn into the target.</summary>
		public void Render() { }

		public Vector3 ScreenToWorldPoint(Vector3 p)
		{
			var t = transform;
			float h = orthographicSize, w = h * aspect;
			return t.position + t.right * ((p.x / pixelWidth * 2f - 1f) * w) + t.up * ((p.y / pixelHeight * 2f - 1f) * h) + t.forward * p.z;
		}

		public Vector3 WorldToScreenPoint(Vector3 p)
		{
			var t = transform;
			var d = p - t.position;
			float h = orthographicSize, w = h * aspect;
			return new Vector3((Vector3.Dot(d, t.right) / w + 1f) * 0.5f * pixelWidth, (Vector3.Dot(d, t.up) / h + 1f) * 0.5f * pixelHeight, Vector3.Dot(d, t.forward));
		}

		public Ray ScreenPointToRay(Vector3 p) { return new Ray(ScreenToWorldPoint(new Vector3(p.x, p.y, nearClipPlane)), transform.forward); }
	}

	public struct Ray
	{
		Vector3 m_Origin, m_Direction;
		public Ray(Vector3 origin, Vector3 direction) { m_Origin = origin; m_Direction = direction.normalized; }
		public Vector3 origin { get => m_Origin; set => m_Origin = value; }
		public Vector3 direction { get => m_Direction; set => m_Direction = value.normalized; }
	}

	public struct RaycastHit
	{
		public Collider collider { get; internal set; }
		public float distance { get; internal set; }
	}

	public class Collider : Component
	{
		public bool enabled = true;
	}

	public class MeshCollider : Collider
	{
		public Mesh sharedMesh;
	}

	public static class Physics
	{
		public const int DefaultRaycastLayers = -5;

		/// <summary>Mesh colliders whose mesh (in world space) the ray's line crosses within maxDistance, nearest first.
		/// The radius is not used: a hit is the line passing inside a triangle.</summary>
		public static RaycastHit[] SphereCastAll(Ray ray, float radius, float maxDistance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers)
		{
			var hits = new List<RaycastHit>();
			foreach (var root in StandIn.Player.Roots)
				foreach (var c in root.GetComponentsInChildren<MeshCollider>())
				{
					if (!c.enabled || c.sharedMesh == null || (layerMask & (1 << c.gameObject.layer)) == 0) continue;
					var hit = Cast(c, ray, maxDistance);
					if (hit.HasValue) hits.Add(hit.Value);
				}
			return hits.OrderBy(h => h.distance).ToArray();
		}

		static RaycastHit? Cast(MeshCollider c, Ray ray, float maxDistance)
		{
			var m = c.sharedMesh; var v = m.vertices; var tri = m.triangles; var t = c.transform;
			var w = new Vector3[v.Length];
			for (int i = 0; i < v.Length; i++) w[i] = t.TransformPoint(v[i]);
			RaycastHit? best = null;
			for (int i = 0; i + 2 < tri.Length; i += 3)
			{
				Vector3 a = w[tri[i]], b = w[tri[i + 1]], d = w[tri[i + 2]];
				Vector3 e1 = b - a, e2 = d - a, p = Vector3.Cross(ray.direction, e2);
				float det = Vector3.Dot(e1, p);
				// Both faces of a triangle count here, because only a near-zero det is skipped,
				// while Unity by default ignores the back faces of mesh colliders in queries.
				if (Mathf.Abs(det) < 1e-12f) continue;
				Vector3 s = ray.origin - a;
				float u = Vector3.Dot(s, p) / det;
				if (u < 0f || u > 1f) continue;
				Vector3 q = Vector3.Cross(s, e1);
				float vv = Vector3.Dot(ray.direction, q) / det;
				if (vv < 0f || u + vv > 1f) continue;
				float dist = Vector3.Dot(e2, q) / det;
				if (dist < 0f || dist > maxDistance || (best.HasValue && best.Value.distance <= dist)) continue;
				best = new RaycastHit { collider = c, distance = dist };
			}
			return best;
		}
	}
}
