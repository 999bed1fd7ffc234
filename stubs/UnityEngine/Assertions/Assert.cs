// Stand-in for the Unity engine: the engine's assertions (the game names the namespace but calls none).
namespace UnityEngine.Assertions
{
	public static class Assert
	{
	}
}
