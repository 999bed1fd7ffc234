// Stand-in for the Unity engine: mesh geometry kept in memory.
namespace UnityEngine
{
	public sealed class Mesh : Object
	{
		private Vector3[] _vertices = new Vector3[0];

		public Mesh()
		{
			name = string.Empty;
		}

		public Vector3[] vertices
		{
			get { return (Vector3[])_vertices.Clone(); }
			set { _vertices = value != null ? (Vector3[])value.Clone() : new Vector3[0]; }
		}

		/// <summary>
		/// Kept and handed back as the same array, unlike Unity, which copies on get and set as
		/// vertices does here; uv, normals and both color arrays are kept the same way.
		/// </summary>
		public int[] triangles { get; set; } = new int[0];

		public Vector2[] uv { get; set; } = new Vector2[0];

		public Vector3[] normals { get; set; } = new Vector3[0];

		public Color[] colors { get; set; } = new Color[0];

		public Color32[] colors32 { get; set; } = new Color32[0];

		public Bounds bounds { get; set; }

		public void Clear()
		{
			_vertices = new Vector3[0];
			triangles = new int[0];
			uv = new Vector2[0];
			normals = new Vector3[0];
			colors = new Color[0];
			colors32 = new Color32[0];
		}

		public void RecalculateBounds()
		{
			if (_vertices.Length == 0)
			{
				bounds = new Bounds();
				return;
			}
			var b = new Bounds(_vertices[0], Vector3.zero);
			foreach (Vector3 v in _vertices) b.Encapsulate(v);
			bounds = b;
		}

		/// <summary>Face normals of the triangles, averaged at each vertex.</summary>
		public void RecalculateNormals()
		{
			var n = new Vector3[_vertices.Length];
			int[] t = triangles;
			for (int i = 0; i + 2 < t.Length; i += 3)
			{
				Vector3 face = Vector3.Cross(_vertices[t[i + 1]] - _vertices[t[i]], _vertices[t[i + 2]] - _vertices[t[i]]);
				n[t[i]] += face;
				n[t[i + 1]] += face;
				n[t[i + 2]] += face;
			}
			for (int i = 0; i < n.Length; i++) n[i] = n[i].normalized;
			normals = n;
		}

		public void MarkDynamic()
		{
		}

		public void UploadMeshData(bool markNoLongerReadable)
		{
		}
	}
}
