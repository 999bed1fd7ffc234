// Stand-in for the Unity engine: the base of 3D colliders (no physics run here).
namespace UnityEngine
{
	public class Collider : Component
	{
		public bool enabled { get; set; } = true;
	}
}
