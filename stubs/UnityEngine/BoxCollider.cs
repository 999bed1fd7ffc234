// Stand-in for the Unity engine: a box-shaped collider.
namespace UnityEngine
{
	public class BoxCollider : Collider
	{
		public Vector3 size { get; set; } = Vector3.one;
	}
}
