// Stand-in for the Unity engine: keyboard keys.
namespace UnityEngine
{
	public enum KeyCode
	{
		None = 0,
		Escape = 27,
		Menu = 319
	}
}
