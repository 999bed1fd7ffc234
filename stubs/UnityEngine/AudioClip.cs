// Stand-in for the Unity engine: a sound (no sounds ship).
namespace UnityEngine
{
	public sealed class AudioClip : Object
	{
		public float length { get; set; }
	}
}
