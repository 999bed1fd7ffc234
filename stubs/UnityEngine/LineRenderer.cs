// Stand-in for the Unity engine: draws a line through points (kept, not drawn).
namespace UnityEngine
{
	public sealed class LineRenderer : Renderer
	{
		// The engine's line starts with two points.
		private readonly Vector3[] _positions = new Vector3[2];
		private float _startWidth = 1f;
		private float _endWidth = 1f;

		public bool useWorldSpace { get; set; } = true;

		public void SetPosition(int index, Vector3 position)
		{
			_positions[index] = position;
		}

		public void SetWidth(float start, float end)
		{
			_startWidth = start;
			_endWidth = end;
		}
	}
}
