/*
 * Runs HttpCmd against loopback servers and checks the order in which its hooks fire. PingCmd
 * appends each hook it reaches to Steps and sets Finished from OnHttpFinished. A test can
 * therefore block on that event and compare one trace string, whichever thread ended the command.
 * Each server is a Task that answers only the exchange its case needs: a gzipped JSON answer, a
 * 503, two late answers, or no listener at all.
 */
using System;
using System.IO;
using System.IO.Compression;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Assets.Model.Base.Network.HttpServer;
using Xunit;

namespace Assembly_CSharp.Tests.ModelCore
{
	/// <summary>
	/// Shares its collection with AppViewModelTests, so xUnit runs the two classes one after the
	/// other rather than in parallel; both drive shared static model state.
	/// </summary>
	[Collection("Shared model state")]
	public class HttpCmdTests
	{
		private class PingRequest : HttpRequest
		{
			public PingRequest(string url, string body)
			{
				Url = url;
				HttpMethod = "POST";
				Tag = "Ping";
				ContentType = "application/json";
				_body = body;
			}

			private readonly string _body;

			protected override void OnPreBuildWebRequest()
			{
				// The check keeps the header from being added a second time if this hook runs
				// again for the same request.
				if (!HttpHeaders.ContainsKey("server-method"))
					HttpHeaders.Add("server-method", "Ping");
				SetHttpBody(_body);
			}
		}

		private class PingCmd : HttpCmd<PingRequest, HttpResponse>
		{
			public readonly ManualResetEventSlim Finished = new ManualResetEventSlim();
			public string Steps = "";
			public Exception Error;
			/// <summary>
			/// Returned by OnHttpStarting; true makes the command end at once through
			/// OnHttpOk(true), as the cached case below shows.
			/// </summary>
			public bool FromCache;

			public PingCmd(string url, bool retry = false, int timeout = 0)
			{
				Request = new PingRequest(url, "{\"p\":1}");
				AllowHttpRetry = retry;
				Timeout = timeout;
			}

			protected override bool OnHttpStarting()
			{
				Steps += "starting ";
				return FromCache;
			}

			protected override void OnHttpOk(bool fromCommandCache = false)
			{
				Steps += fromCommandCache ? "ok(cache) " : "ok ";
			}

			protected override void OnHttpError(Exception e)
			{
				Steps += "error ";
				Error = e;
			}

			protected override void OnHttpFinished()
			{
				Steps += "finished";
				Finished.Set();
			}
		}

		/// <summary>
		/// Binding to port 0 lets the system pick a free port; the listener is stopped so the
		/// test's own server can take that port.
		/// </summary>
		private static int FreePort()
		{
			var listener = new TcpListener(IPAddress.Loopback, 0);
			listener.Start();
			var port = ((IPEndPoint) listener.LocalEndpoint).Port;
			listener.Stop();
			return port;
		}

		[Fact]
		public void CommandIsPostedToTheServerAndReadsItsGzippedAnswer()
		{
			var port = FreePort();
			using (var listener = new HttpListener())
			{
				listener.Prefixes.Add("http://127.0.0.1:" + port + "/");
				listener.Start();
				string method = null, header = null, body = null;
				var server = Task.Run(() =>
				{
					var context = listener.GetContext();
					method = context.Request.HttpMethod;
					header = context.Request.Headers["server-method"];
					using (var reader = new StreamReader(context.Request.InputStream))
						body = reader.ReadToEnd();

					var packed = new MemoryStream();
					// leaveOpen keeps packed usable after the gzip stream is disposed, and that
					// dispose writes out the end of the compressed data, so the bytes are complete
					// before they are sent.
					using (var gzip = new GZipStream(packed, CompressionMode.Compress, true))
					{
						var bytes = Encoding.UTF8.GetBytes("{\"answer\":\"пинг\"}");
						gzip.Write(bytes, 0, bytes.Length);
					}
					context.Response.ContentType = "application/json; charset=utf-8";
					context.Response.AddHeader("Content-Encoding", "gzip");
					context.Response.OutputStream.Write(packed.ToArray(), 0, (int) packed.Length);
					context.Response.Close();
				});

				var cmd = new PingCmd("http://127.0.0.1:" + port + "/segment.ashx");
				cmd.Execute();

				Assert.True(cmd.Finished.Wait(TimeSpan.FromSeconds(20)));
				server.Wait();
				Assert.Equal("starting ok finished", cmd.Steps);
				Assert.Equal("POST", method);
				Assert.Equal("Ping", header);
				Assert.Equal("{\"p\":1}", body);
				// The text matches the uncompressed JSON, non-Latin letters included, so the
				// command undid the gzip encoding and read the bytes as UTF-8.
				Assert.Equal("{\"answer\":\"пинг\"}", cmd.Response.HttpDataText);
			}
		}

		[Fact]
		public void ErrorStatusCachedAnswerAndRefusedConnectionEachEndTheCommandOnce()
		{
			var port = FreePort();
			using (var listener = new HttpListener())
			{
				listener.Prefixes.Add("http://127.0.0.1:" + port + "/");
				listener.Start();
				var server = Task.Run(() =>
				{
					var context = listener.GetContext();
					context.Response.StatusCode = 503;
					context.Response.Close();
				});

				var failing = new PingCmd("http://127.0.0.1:" + port + "/");
				failing.Execute();
				Assert.True(failing.Finished.Wait(TimeSpan.FromSeconds(20)));
				server.Wait();
				Assert.Equal("starting error finished", failing.Steps);
				var status = ((HttpWebResponse) ((WebException) failing.Error).Response).StatusCode;
				Assert.Equal(HttpStatusCode.ServiceUnavailable, status);
			}

			// An answer already at hand skips the exchange, on the calling thread.
			var cached = new PingCmd("http://127.0.0.1:" + port + "/") { FromCache = true };
			cached.Execute();
			Assert.Equal("starting ok(cache) finished", cached.Steps);

			// Nobody listens any more: the command waits, sends once more, then fails.
			var refused = new PingCmd("http://127.0.0.1:" + port + "/", retry: true);
			refused.Execute();
			// Polls for up to 20000 ms until the refused command shows up in the retry list; after
			// the final failure that list is empty again.
			Assert.True(SpinWait.SpinUntil(() => HttpCmd.CommandsPendingForRery.Length > 0, 20000));
			Assert.True(refused.Finished.Wait(TimeSpan.FromSeconds(20)));
			Assert.Equal("starting error finished", refused.Steps);
			Assert.Equal(WebExceptionStatus.ConnectFailure, ((WebException) refused.Error).Status);
			Assert.Empty(HttpCmd.CommandsPendingForRery);
			// False here but true after Abort, so the flag tells a cancel apart from a connection
			// failure.
			Assert.False(refused.ExplicitlyAborted);
		}

		[Fact]
		public void AbortOrTimeoutEndsACommandWhoseAnswerIsLate()
		{
			var port = FreePort();
			using (var listener = new HttpListener())
			{
				listener.Prefixes.Add("http://127.0.0.1:" + port + "/");
				listener.Start();
				var received = new SemaphoreSlim(0);
				var server = Task.Run(() =>
				{
					for (var i = 0; i < 2; i++)
					{
						var context = listener.GetContext();
						received.Release();
						// Each answer is closed only after 3 s; the try/catch covers a close that
						// throws, for instance once the client has gone.
						Task.Delay(3000).ContinueWith(_ => { try { context.Response.Close(); } catch (Exception) { } });
					}
				});

				var cmd = new PingCmd("http://127.0.0.1:" + port + "/");
				cmd.Execute();
				// Abort is sent only once the server holds the request, so it cancels an exchange
				// that is in flight.
				Assert.True(received.Wait(TimeSpan.FromSeconds(20)));
				cmd.Abort();

				Assert.True(cmd.Finished.Wait(TimeSpan.FromSeconds(20)));
				Assert.Equal("starting error finished", cmd.Steps);
				Assert.True(cmd.ExplicitlyAborted);
				Assert.Equal(WebExceptionStatus.RequestCanceled, ((WebException) cmd.Error).Status);

				// A command with a timeout gives up on its own, as the auto-refresh poll does.
				var timed = new PingCmd("http://127.0.0.1:" + port + "/", timeout: 500);
				timed.Execute();
				// Two seconds is less than the 3 s the server holds its answer, so only the 500
				// timeout can end this command in time.
				Assert.True(timed.Finished.Wait(TimeSpan.FromSeconds(2)));
				Assert.Equal("starting error finished", timed.Steps);
				Assert.False(timed.ExplicitlyAborted);
				Assert.Equal(WebExceptionStatus.Timeout, ((WebException) timed.Error).Status);
				server.Wait();
			}
		}
	}
}
