// Stand-in for the Unity engine: draws a Sprite (kept, not drawn).
namespace UnityEngine
{
	public sealed class SpriteRenderer : Renderer
	{
		public Sprite sprite { get; set; }
	}
}
