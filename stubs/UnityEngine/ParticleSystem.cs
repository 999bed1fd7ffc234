// Stand-in for the Unity engine: a particle effect (nothing is drawn; it keeps whether it plays).
namespace UnityEngine
{
	public sealed class ParticleSystem : Component
	{
		public bool isPlaying { get; private set; }

		public bool isStopped { get { return !isPlaying; } }

		public bool enableEmission { get; set; } = true;

		public void Play()
		{
			isPlaying = true;
		}

		public void Play(bool withChildren)
		{
			Play();
		}

		public void Stop()
		{
			isPlaying = false;
		}

		public void Stop(bool withChildren)
		{
			Stop();
		}

		public void Clear()
		{
		}
	}
}
