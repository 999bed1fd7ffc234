// Stand-in for the Unity engine: draws the mesh of a MeshFilter (nothing is drawn here).
namespace UnityEngine
{
	public class MeshRenderer : Renderer
	{
	}
}
