// Part of the engine stand-in (a stand-in, not the engine): Mesh (plain vertex/triangle data with bounds),
// MeshFilter, Renderer/MeshRenderer/SpriteRenderer (nothing is drawn) and Sprite.
namespace UnityEngine
{
	public class Mesh : Object
	{
		Vector3[] m_Vertices = new Vector3[0];
		int[] m_Triangles = new int[0];
		Color[] m_Colors = new Color[0];
		public Bounds bounds;

		public Vector3[] vertices { get => (Vector3[])m_Vertices.Clone(); set { m_Vertices = (Vector3[])(value ?? new Vector3[0]).Clone(); RecalculateBounds(); } }
		/// <summary>
		/// Indices at or past the vertex count are stored here without a check, unlike Unity, which
		/// logs an error for them.
		/// </summary>
		public int[] triangles { get => (int[])m_Triangles.Clone(); set { m_Triangles = (int[])(value ?? new int[0]).Clone(); RecalculateBounds(); } }
		/// <summary>
		/// A colour array whose length differs from the vertex count is stored here without a
		/// check, unlike Unity, which logs an out-of-bounds error.
		/// </summary>
		public Color[] colors { get => (Color[])m_Colors.Clone(); set => m_Colors = (Color[])(value ?? new Color[0]).Clone(); }
		public int vertexCount => m_Vertices.Length;

		public void RecalculateBounds()
		{
			if (m_Vertices.Length == 0) { bounds = new Bounds(Vector3.zero, Vector3.zero); return; }
			Vector3 min = m_Vertices[0], max = m_Vertices[0];
			foreach (var v in m_Vertices) { min = Vector3.Min(min, v); max = Vector3.Max(max, v); }
			bounds = new Bounds((min + max) * 0.5f, max - min);
		}

		public void Clear()
		{
			m_Vertices = new Vector3[0]; m_Triangles = new int[0]; m_Colors = new Color[0];
			bounds = new Bounds(Vector3.zero, Vector3.zero);
		}

		internal Mesh Copy()
		{
			return new Mesh { name = name, m_Vertices = m_Vertices, m_Triangles = m_Triangles, m_Colors = m_Colors, bounds = bounds };
		}
	}

	public class MeshFilter : Component
	{
		public Mesh sharedMesh;
		bool m_OwnMesh;

		/// <summary>As in Unity: the first read gives this filter its own copy of the shared mesh.</summary>
		public Mesh mesh
		{
			get
			{
				if (!m_OwnMesh || sharedMesh == null) { sharedMesh = sharedMesh != null ? sharedMesh.Copy() : new Mesh(); m_OwnMesh = true; }
				return sharedMesh;
			}
			set { sharedMesh = value; m_OwnMesh = true; }
		}
	}

	public class Renderer : Component
	{
		public bool enabled = true;
		public Material sharedMaterial;
		bool m_OwnMaterial;

		/// <summary>As in Unity: the first read gives this renderer its own copy of the shared material.</summary>
		public Material material
		{
			get
			{
				// The copy keeps the shared material's name here, unlike Unity, which appends "
				// (Instance)" to the copy's name.
				if (!m_OwnMaterial && sharedMaterial != null) { sharedMaterial = new Material(sharedMaterial); m_OwnMaterial = true; }
				return sharedMaterial;
			}
			set { sharedMaterial = value; m_OwnMaterial = true; }
		}
		public virtual Bounds bounds => new Bounds(transform.position, Vector3.zero);

		/// <summary>Local bounds through the transform (position, rotation, scale) as an axis-aligned world box.</summary>
		internal static Bounds WorldBounds(Transform t, Bounds local)
		{
			Vector3 min = Vector3.one * float.MaxValue, max = Vector3.one * -float.MaxValue;
			for (int i = 0; i < 8; i++)
			{
				var c = local.center + Vector3.Scale(local.extents, new Vector3((i & 1) == 0 ? -1 : 1, (i & 2) == 0 ? -1 : 1, (i & 4) == 0 ? -1 : 1));
				var w = t.TransformPoint(c);
				min = Vector3.Min(min, w); max = Vector3.Max(max, w);
			}
			return new Bounds((min + max) * 0.5f, max - min);
		}
	}

	public class MeshRenderer : Renderer
	{
		public override Bounds bounds
		{
			get { var f = GetComponent<MeshFilter>(); return f != null && f.sharedMesh != null ? WorldBounds(transform, f.sharedMesh.bounds) : base.bounds; }
		}
	}

	public class SpriteRenderer : Renderer
	{
		public Sprite sprite;
		public override Bounds bounds => sprite != null ? WorldBounds(transform, sprite.bounds) : base.bounds;
	}

	public class Sprite : Object
	{
		public Texture2D texture;
		public Rect rect;
		/// <summary>Pivot in pixels from the rect's bottom-left corner.</summary>
		public Vector2 pivot;
		public float pixelsPerUnit = 100f;
		public Bounds bounds => new Bounds(new Vector3((rect.width * 0.5f - pivot.x) / pixelsPerUnit, (rect.height * 0.5f - pivot.y) / pixelsPerUnit, 0f),
			new Vector3(rect.width / pixelsPerUnit, rect.height / pixelsPerUnit, 0.2f));

		public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot, float pixelsPerUnit = 100f)
		{
			return new Sprite { texture = texture, rect = rect, pivot = new Vector2(pivot.x * rect.width, pivot.y * rect.height), pixelsPerUnit = pixelsPerUnit };
		}
	}
}
