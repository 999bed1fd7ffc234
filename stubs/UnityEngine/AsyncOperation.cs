// Stand-in for the Unity engine: a background operation that a coroutine can wait on.
namespace UnityEngine
{
	public class AsyncOperation : YieldInstruction
	{
		public bool isDone { get; private set; }

		internal void Complete()
		{
			isDone = true;
		}
	}
}
