/*
 * Runs actions one after another, starting each only when the previous one reports a status
 * through its completion callback. Actions are added with fluent AddAction calls, and Start runs
 * them from the first. A Finish status moves on to the next action, ShouldRestart fires the
 * restart handler and starts again from the first action, and any other status ends the queue
 * early. Completing the queue clears the action list before the finished handler is called, so the
 * actions must be added again before the next Start.
 */
using System;
using System.Collections.Generic;

namespace Assets.Model.Base.Common.Misc
{
	public class QueueActionsProcessor
	{
		private class GenericQueueAction : IQueueAction
		{
			private readonly Action<Action<QueueActionStatus>> _action;

			public GenericQueueAction(Action<Action<QueueActionStatus>> action)
			{
				_action = action;
			}

			public void Start(Action<QueueActionStatus> onFinished)
			{
				if (_action != null)
				{
					_action(onFinished);
				}
			}
		}

		private Action<QueueActionStatus> _onQueueFinished;

		private Action _onQueueRestarted;

		/// <summary>
		/// A value of -1 means no action has started yet, and RunNextAction pre-increments it to 0
		/// for the first action.
		/// </summary>
		private int _currentAction;

		private readonly List<IQueueAction> _actions = new List<IQueueAction>();

		public bool IsEmpty => _actions.Count == 0;

		public int CurrentAction => _currentAction;

		public int TotalActionsCount => _actions.Count;

		public void Reset()
		{
			_actions.Clear();
			_currentAction = -1;
		}

		/// <summary>
		/// Wraps a synchronous action so that it reports Finish as soon as it returns.
		/// </summary>
		public QueueActionsProcessor AddAction(Action action)
		{
			_actions.Add(new GenericQueueAction(delegate(Action<QueueActionStatus> callback)
			{
				action();
				callback(QueueActionStatus.Finish);
			}));
			return this;
		}

		public QueueActionsProcessor AddAction(Action<Action<QueueActionStatus>> action)
		{
			_actions.Add(new GenericQueueAction(action));
			return this;
		}

		/// <summary>
		/// The factory is called only when this step is reached, so each run, including a restart,
		/// builds a new action.
		/// </summary>
		public QueueActionsProcessor AddAction(Func<IQueueAction> actionFactory)
		{
			_actions.Add(new GenericQueueAction(delegate(Action<QueueActionStatus> onFinished)
			{
				actionFactory().Start(onFinished);
			}));
			return this;
		}

		public QueueActionsProcessor IfQueueFinished(Action<QueueActionStatus> onQueueFinished)
		{
			_onQueueFinished = onQueueFinished;
			return this;
		}

		public QueueActionsProcessor IfQueueRestarted(Action onQueueRestarted)
		{
			_onQueueRestarted = onQueueRestarted;
			return this;
		}

		public void Start()
		{
			_currentAction = -1;
			RunNextAction();
		}

		private void OnActionFinished(QueueActionStatus status)
		{
			switch (status)
			{
			case QueueActionStatus.Finish:
				RunNextAction();
				break;
			case QueueActionStatus.ShouldRestart:
				_onQueueRestarted.NullSafeInvoke();
				Start();
				break;
			default:
				CompleteQueue(status);
				break;
			}
		}

		private void RunNextAction()
		{
			if (++_currentAction < _actions.Count)
			{
				_actions[_currentAction].Start(OnActionFinished);
			}
			else
			{
				// A queue with no actions completes with Empty, and running past the last action
				// completes with Finish.
				CompleteQueue((_actions.Count == 0) ? QueueActionStatus.Empty : QueueActionStatus.Finish);
			}
		}

		private void CompleteQueue(QueueActionStatus status)
		{
			Reset();
			_onQueueFinished.NullSafeInvoke(status);
		}
	}
}
