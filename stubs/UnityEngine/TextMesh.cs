// Stand-in for the Unity engine: text drawn in the world (kept, not drawn).
namespace UnityEngine
{
	public sealed class TextMesh : Component
	{
		public string text { get; set; } = "Hello World";

		public Color color { get; set; } = Color.white;
	}
}
