// Stand-in for the Unity engine: the base of 2D colliders (no physics run here).
namespace UnityEngine
{
	public class Collider2D : Behaviour
	{
	}
}
