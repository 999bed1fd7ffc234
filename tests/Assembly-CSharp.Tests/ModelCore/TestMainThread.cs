using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Runtime.ExceptionServices;
using System.Threading;
using Assets.Model.Base;
using Assets.Model.Base.Common.Localization;
using Assets.ViewModel.Base.Common.Localization;
using Xunit;

namespace Assembly_CSharp.Tests.ModelCore
{
	/// <summary>
	/// A thread of its own plays the engine's main thread: AppModel knows one main thread for the
	/// whole run, started as AppView starts the model. Tests that use it, or the list of commands
	/// waiting to be sent again, share a collection, so they never run at the same time.
	/// </summary>
	internal static class TestMainThread
	{
		private static readonly BlockingCollection<Action> Work = new BlockingCollection<Action>();

		static TestMainThread()
		{
			// The test process is a device of its own: the program's data folder (its PlayerPrefs,
			// with the account it signs in with) is not the one that other test runs on the machine
			// write meanwhile, whose accounts the stand-in servers here do not know.
			Environment.SetEnvironmentVariable("XDG_DATA_HOME", Directory.CreateTempSubdirectory("Assembly-CSharp.Tests.").FullName);
			// The loop holds its own reference: a static field read would wait for this constructor.
			var work = Work;
			var thread = new Thread(() =>
			{
				foreach (var action in work.GetConsumingEnumerable())
					action();
			}) { IsBackground = true };
			thread.Start();
			Run(() =>
			{
				AppModel.MainThread.InitOnMainThread();
				AppModel.Init();
				// No string tables ship with the code: the project's localizer gets an empty one.
				var localizer = new NguiLocalizerWrapper();
				localizer.Init("en", new Dictionary<string, string>());
				Localizer.Init(localizer);
			});
		}

		public static void Run(Action action)
		{
			ExceptionDispatchInfo error = null;
			var done = new ManualResetEventSlim();
			Work.Add(() =>
			{
				try { action(); }
				catch (Exception e) { error = ExceptionDispatchInfo.Capture(e); }
				done.Set();
			});
			done.Wait();
			if (error != null)
				error.Throw();
		}

		/// <summary>
		/// One frame's dispatch of the main thread's queues.
		/// </summary>
		public static void DispatchQueues()
		{
			Run(() => AppModel.MainThread.TryDispatchEventQueuesOnMainThread());
		}
	}

	[CollectionDefinition("Shared model state")]
	public class SharedModelStateCollection
	{
	}
}
