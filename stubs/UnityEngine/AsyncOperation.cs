// Stand-in for the Unity engine: a background operation that a coroutine can wait on.
using System;

namespace UnityEngine
{
	public class AsyncOperation : YieldInstruction
	{
		private bool _isDone;
		private Action<AsyncOperation> _completed;

		public bool isDone { get { return _isDone; } }

		public float progress { get { return _isDone ? 1f : 0f; } }

		public int priority { get; set; }

		public bool allowSceneActivation { get; set; } = true;

		public event Action<AsyncOperation> completed
		{
			add
			{
				if (_isDone) value(this);
				else _completed += value;
			}
			remove { _completed -= value; }
		}

		internal void Complete()
		{
			if (_isDone) return;
			_isDone = true;
			Action<AsyncOperation> handler = _completed;
			_completed = null;
			if (handler != null) handler(this);
		}
	}
}
