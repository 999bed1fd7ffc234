// Stand-in for the Unity engine: a particle effect (nothing is drawn; it keeps whether it plays).
namespace UnityEngine
{
	public sealed class ParticleSystem : Component
	{
		public bool isPlaying { get; private set; }

		public bool enableEmission { get; set; } = true;

		public void Play()
		{
			isPlaying = true;
		}

		public void Stop()
		{
			isPlaying = false;
		}
	}
}
