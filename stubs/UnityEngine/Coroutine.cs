// Stand-in for the Unity engine: a running coroutine, stepped by EngineLoop.
using System.Collections;

namespace UnityEngine
{
	public sealed class Coroutine : YieldInstruction
	{
		internal MonoBehaviour _owner;
		internal IEnumerator _routine;
		internal string _methodName;
		internal bool _finished;

		// What the coroutine waits for after its last step.
		internal object _waitFor;
		internal int _waitFrame;
		internal float _waitUntil;

		internal Coroutine()
		{
		}
	}
}
