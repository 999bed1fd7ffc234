// Stand-in for the Unity engine: plays an AudioClip. No sounds ship and none is heard, so nothing
// is ever playing.
namespace UnityEngine
{
	public sealed class AudioSource : Behaviour
	{
		public AudioClip clip { get; set; }

		public float volume { get; set; } = 1f;

		public bool isPlaying { get { return false; } }

		public void Play()
		{
		}
	}
}
