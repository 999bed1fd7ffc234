// Stand-in for the Unity engine: the screen, of a fixed size.
namespace UnityEngine
{
	public static class Screen
	{
		public static int width { get { return 1280; } }

		public static int height { get { return 720; } }

		public static float dpi { get { return 160f; } }
	}
}
