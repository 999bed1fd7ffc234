// Stand-in for the Unity engine: input; no touches, keys or mouse buttons are ever down.
using System;

namespace UnityEngine
{
	public static class Input
	{
		private static readonly Touch[] NoTouches = new Touch[0];

		public static int touchCount { get { return 0; } }

		public static Touch[] touches { get { return NoTouches; } }

		public static Touch GetTouch(int index)
		{
			throw new ArgumentException("Index out of bounds.");
		}

		public static Vector3 acceleration { get { return Vector3.zero; } }

		public static bool GetKeyDown(KeyCode key) { return false; }
	}
}
