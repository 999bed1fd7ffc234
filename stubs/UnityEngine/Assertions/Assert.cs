// Stand-in for the Unity engine: assertions that log a failure instead of throwing.
namespace UnityEngine.Assertions
{
	public static class Assert
	{
		public static void IsTrue(bool condition, string message = null)
		{
			if (!condition) Debug.LogError("Assertion failed. " + (message ?? string.Empty));
		}
	}
}
