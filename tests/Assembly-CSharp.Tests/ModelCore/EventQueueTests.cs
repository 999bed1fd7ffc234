/*
 * Checks the main thread's event queue through TestMainThread. Queued events and actions wait for
 * a dispatch, and a failing handler or action does not stop the others. Subscriptions changed
 * during a dispatch take effect on the next one. A nested dispatch runs in full and the outer one
 * then carries on.
 */
using System;
using System.Collections.Generic;
using Assets.Model.Base;
using Assets.Model.Base.Common.Events;
using Xunit;

namespace Assembly_CSharp.Tests.ModelCore
{
	[Collection("Shared model state")]
	public class EventQueueTests
	{
		[Fact]
		public void QueuedWorkRunsOnTheNextFrameAndChangesMadeDuringADispatchWaitForTheNext()
		{
			var calls = new List<string>();
			var changed = new EventNoExcept("changed");
			Action late = () => calls.Add("late");
			Action once = null;
			// During the dispatch, once removes itself and adds late, so late must not run in the
			// same pass.
			once = () =>
			{
				calls.Add("once");
				changed.Unsubscribe(once);
				changed.Subscribe(late);
			};
			changed.Subscribe(() => { throw new InvalidOperationException("handler fails"); });
			changed.Subscribe(once);

			// Sent from another thread, as commands and the user thread do.
			changed.Enqueue();
			AppModel.MainThread.DispatchOrEnqueue("fails", () => { throw new InvalidOperationException("action fails"); });
			AppModel.MainThread.DispatchOrEnqueue("chain", () =>
			{
				calls.Add("chain");
				AppModel.MainThread.EventQueue.Enqueue("next frame", () => calls.Add("next"));
			});
			// Nothing has run yet: the queued work waits for a main thread dispatch.
			Assert.Empty(calls);

			// A failing handler or action does not stop the others.
			TestMainThread.DispatchQueues();
			// The work that "chain" enqueued waits for the next dispatch, not this one.
			Assert.Equal(new[] { "once", "chain" }, calls);

			changed.Enqueue();
			TestMainThread.DispatchQueues();
			// "next" from the earlier frame runs first. once is gone and late is now subscribed,
			// so the second event runs late.
			Assert.Equal(new[] { "once", "chain", "next", "late" }, calls);
		}

		[Fact]
		public void ADispatchFromAHandlerLetsTheOuterOneEndAndAHandlerAddedAndRemovedInItStaysOut()
		{
			var calls = new List<string>();
			var changed = new EventNoExcept("nested");
			Action late = () => calls.Add("late");
			var dispatches = 0;
			changed.Subscribe(() =>
			{
				if (dispatches++ == 0)
				{
					changed.Dispatch();
					changed.Subscribe(late);
					changed.Unsubscribe(late);
				}
			});
			changed.Subscribe(() => calls.Add("second"));

			changed.Dispatch();
			changed.Dispatch();

			// There are three calls. The nested dispatch reaches "second" once, the outer dispatch
			// still reaches it, and the next dispatch adds a third. late, added and removed inside
			// the handler, never runs.
			Assert.Equal(new[] { "second", "second", "second" }, calls);
		}
	}
}
