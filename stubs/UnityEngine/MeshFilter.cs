// Stand-in for the Unity engine: holds the mesh that a MeshRenderer draws.
namespace UnityEngine
{
	public sealed class MeshFilter : Component
	{
		private Mesh _mesh;

		public Mesh sharedMesh { get { return _mesh; } set { _mesh = value; } }

		public Mesh mesh
		{
			get
			{
				if (_mesh == null) _mesh = new Mesh();
				return _mesh;
			}
			set { _mesh = value; }
		}
	}
}
