// Stand-in for the Unity engine: one finger on the screen (Input reports none).
namespace UnityEngine
{
	public struct Touch
	{
		public Vector2 position { get; }

		public Vector2 deltaPosition { get; }

		public TouchPhase phase { get; }
	}
}
