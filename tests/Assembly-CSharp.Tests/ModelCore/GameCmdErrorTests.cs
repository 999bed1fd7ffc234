using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Assets.Model.Base;
using Assets.Model.Base.Common.Events;
using Assets.Model.Base.Gameplay.Alliances.Commands;
using Assets.Model.Base.Gameplay.Login;
using Assets.Model.Base.Network.GameServer.Utils;
using Assets.ViewModel.Base.Popups;
using Xunit;

namespace Assembly_CSharp.Tests.ModelCore
{
	[Collection("Shared model state")]
	public class GameCmdErrorTests
	{
		private static int FreePort()
		{
			var listener = new TcpListener(IPAddress.Loopback, 0);
			listener.Start();
			var port = ((IPEndPoint) listener.LocalEndpoint).Port;
			listener.Stop();
			return port;
		}

		/// <summary>
		/// Points the game server settings at the segment the auth answer names, as AuthenticateCmd
		/// does, then sends a real command from the main thread and waits for its error event.
		/// </summary>
		private static GlobalEventGameCmdError SendAndCatchError(int port, List<string> steps)
		{
			GlobalEventGameCmdError error = null;
			var errorSeen = new ManualResetEventSlim();
			Action<GlobalEventGameCmdError> onError = e =>
			{
				error = e;
				errorSeen.Set();
			};
			StaticEvent.SubscribeSync("GameCmdErrorTests", onError);
			try
			{
				TestMainThread.Run(() =>
				{
					var main = Thread.CurrentThread;
					AppModel.Settings.GameServer.Update(new AuthenticateCmd.Output { Id = 7, Segment = "127.0.0.1:" + port });
					new GetAvailableLogosCmd()
						.IfError(cmd => steps.Add(Thread.CurrentThread == main ? "error on main" : "error elsewhere"))
						.IfFinished(cmd => steps.Add("finished"))
						.Execute();
				});
				Assert.True(errorSeen.Wait(TimeSpan.FromSeconds(20)));
				return error;
			}
			finally
			{
				StaticEvent.Unsubscribe(onError);
			}
		}

		[Fact]
		public void EachServerFaultGetsItsHandlersButtonsAndTheCallbacksWaitForTheMainThread()
		{
			var port = FreePort();
			var answers = new[]
			{
				// A rule the player broke: retry or cancel, as a notification.
				"e{\"c\":5,\"m\":\"not enough\"}",
				// A ban: support or relogin.
				"e{\"c\":-3,\"m\":\"{\\\"r\\\":\\\"cheating\\\"}\"}",
				// A code the client does not know: continue, relogin or retry.
				"e{\"c\":987654,\"m\":\"?\"}",
			};
			var expected = new[]
			{
				DialogResult.Retry | DialogResult.Cancel,
				DialogResult.Support | DialogResult.Relogin,
				DialogResult.Continue | DialogResult.Relogin | DialogResult.Retry,
			};

			using (var listener = new HttpListener())
			{
				listener.Prefixes.Add("http://127.0.0.1:" + port + "/");
				listener.Start();
				for (var i = 0; i < answers.Length; i++)
				{
					var answer = answers[i];
					var server = Task.Run(() =>
					{
						var context = listener.GetContext();
						var bytes = Encoding.UTF8.GetBytes(answer);
						context.Response.OutputStream.Write(bytes, 0, bytes.Length);
						context.Response.Close();
					});

					var steps = new List<string>();
					var error = SendAndCatchError(port, steps);
					server.Wait();

					Assert.Equal(expected[i], error.Buttons);
					Assert.False(error.NativePopup);
					Assert.Equal(i == 0, error.Notification);
					Assert.Equal("Alliance.GetAvailableLogos", error.Tag);

					// The answer came on a pool thread: the command's own callbacks run only when
					// the main thread dispatches its queue.
					Assert.Empty(steps);
					Assert.True(SpinWait.SpinUntil(() =>
					{
						TestMainThread.DispatchQueues();
						return steps.Count == 2;
					}, 20000));
					Assert.Equal(new[] { "error on main", "finished" }, steps);
				}
			}

			// Nobody listens: after one more try the command fails for want of a connection, which
			// asks for a relogin in a native popup.
			var refused = SendAndCatchError(port, new List<string>());
			Assert.Equal(DialogResult.Relogin, refused.Buttons);
			Assert.True(refused.NativePopup);
		}
	}
}
