// Stand-in for the Unity engine: scene render settings (fog).
namespace UnityEngine
{
	public static class RenderSettings
	{
		public static Color fogColor { get; set; } = new Color(0.5f, 0.5f, 0.5f, 1f);

		public static float fogStartDistance { get; set; }

		public static float fogEndDistance { get; set; } = 300f;
	}
}
