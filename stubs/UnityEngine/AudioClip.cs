// Stand-in for the Unity engine: a sound (no sounds ship with this build).
namespace UnityEngine
{
	public sealed class AudioClip : Object
	{
		private AudioClip()
		{
		}
	}
}
