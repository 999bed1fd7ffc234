// Stand-in for the Unity engine: frame time, advanced by EngineLoop.Step.
namespace UnityEngine
{
	public static class Time
	{
		private static float _timeScale = 1f;

		/// <summary>Seconds of game time since the start, at the beginning of this frame.</summary>
		public static float time { get; internal set; }

		/// <summary>Seconds of the last frame, scaled by timeScale.</summary>
		public static float deltaTime { get; internal set; }

		internal static float unscaledTime { get; set; }

		public static float unscaledDeltaTime { get; internal set; }

		public static float realtimeSinceStartup { get { return unscaledTime; } }

		public static int frameCount { get; internal set; }

		public static float timeScale
		{
			get { return _timeScale; }
			set { _timeScale = value < 0f ? 0f : value; }
		}
	}
}
