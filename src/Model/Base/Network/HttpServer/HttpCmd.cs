using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Sockets;
using System.Threading;

namespace Assets.Model.Base.Network.HttpServer
{
    /// <summary>
    /// Commands whose send failed for want of a connection and that wait to be sent again. While
    /// any wait, errors that would open a native popup are left to them.
    /// </summary>
    public static class HttpCmd
    {
        private static readonly List<IHttpCmd> PendingCommands = new List<IHttpCmd>();

        /// <summary>
        /// A copy, safe to read from any thread.
        /// </summary>
        public static IHttpCmd[] CommandsPendingForRery
        {
            get
            {
                lock (PendingCommands)
                {
                    return PendingCommands.ToArray();
                }
            }
        }

        /// <summary>
        /// Forgets every waiting command; a command whose wait ends afterwards is not sent again.
        /// </summary>
        public static void ClearPendingCommands()
        {
            lock (PendingCommands)
            {
                PendingCommands.Clear();
            }
        }

        internal static void AddPendingCommand(IHttpCmd command)
        {
            lock (PendingCommands)
            {
                PendingCommands.Add(command);
            }
        }

        /// <summary>
        /// False when the command was not waiting any more (cleared, or already taken).
        /// </summary>
        internal static bool RemovePendingCommand(IHttpCmd command)
        {
            lock (PendingCommands)
            {
                return PendingCommands.Remove(command);
            }
        }
    }

    /// <summary>
    /// One command sent over HTTP. Execute runs OnHttpStarting on the calling thread, then sends
    /// the request and reads the answer on a pool thread, where OnHttpOk or OnHttpError and then
    /// OnHttpFinished run; the command notifiers take the results back to the main thread.
    /// </summary>
    public abstract class HttpCmd<TRequest, TResponse> : IHttpCmd
        where TRequest : HttpRequest
        where TResponse : HttpResponse, new()
    {
        /// <summary>
        /// A send that fails for want of a connection is made once more after this pause.
        /// </summary>
        private const int RetryCount = 1;
        private static readonly TimeSpan RetryDelay = TimeSpan.FromSeconds(1);

        private readonly object _sync = new object();
        private HttpWebRequest _webRequest;
        private Timer _retryTimer;
        private int _retries;

        protected HttpCmd()
        {
            Response = new TResponse();
        }

        public TRequest Request { get; protected set; }

        public TResponse Response { get; protected set; }

        /// <summary>
        /// Whether a send that failed for want of a connection is made again.
        /// </summary>
        public bool AllowHttpRetry { get; protected set; }

        /// <summary>
        /// Milliseconds before the exchange is aborted with a timeout; 0 keeps the default.
        /// </summary>
        public int Timeout { get; protected set; }

        /// <summary>
        /// True once Abort was called: the error that follows is the abort, not a fault.
        /// </summary>
        public bool ExplicitlyAborted { get; private set; }

        /// <summary>
        /// True: the answer is already in Response (from a cache), nothing is sent and OnHttpOk
        /// runs with fromCommandCache set.
        /// </summary>
        protected abstract bool OnHttpStarting();

        protected abstract void OnHttpOk(bool fromCommandCache = false);

        protected abstract void OnHttpError(Exception e);

        /// <summary>
        /// Runs last, once, after OnHttpOk or OnHttpError.
        /// </summary>
        protected abstract void OnHttpFinished();

        public virtual void Execute()
        {
            bool fromCache;
            try
            {
                fromCache = OnHttpStarting();
            }
            catch (Exception e)
            {
                Finish(e, false);
                return;
            }

            if (fromCache)
            {
                Finish(null, true);
                return;
            }

            ThreadPool.QueueUserWorkItem(_ => Send());
        }

        /// <summary>
        /// Stops the exchange in flight, or the wait before a new send; the command then ends with
        /// an error and ExplicitlyAborted set.
        /// </summary>
        public void Abort()
        {
            HttpWebRequest webRequest;
            lock (_sync)
            {
                ExplicitlyAborted = true;
                webRequest = _webRequest;
            }

            if (webRequest != null)
            {
                webRequest.Abort();
            }

            if (HttpCmd.RemovePendingCommand(this))
            {
                StopRetryTimer();
                Finish(AbortedException(), false);
            }
        }

        /// <summary>
        /// Sends the same request again, without OnHttpStarting.
        /// </summary>
        public void RestartHttp()
        {
            lock (_sync)
            {
                ExplicitlyAborted = false;
            }
            ThreadPool.QueueUserWorkItem(_ => Send());
        }

        private void Send()
        {
            Exception error = null;
            try
            {
                Exchange();
            }
            catch (Exception e)
            {
                error = e;
            }

            if (error != null && CanRetry(error))
            {
                _retries++;
                HttpCmd.AddPendingCommand(this);
                lock (_sync)
                {
                    _retryTimer = new Timer(_ => OnRetryTimer(error), null, RetryDelay, System.Threading.Timeout.InfiniteTimeSpan);
                }
                return;
            }

            Finish(error, false);
        }

        private void OnRetryTimer(Exception error)
        {
            StopRetryTimer();

            // Taken off the list by Abort, which has ended the command already.
            if (!HttpCmd.RemovePendingCommand(this))
            {
                if (!ExplicitlyAborted)
                {
                    // Cleared by ClearPendingCommands: no new send, the first error stands.
                    Finish(error, false);
                }
                return;
            }

            Send();
        }

        private void StopRetryTimer()
        {
            lock (_sync)
            {
                if (_retryTimer != null)
                {
                    _retryTimer.Dispose();
                    _retryTimer = null;
                }
            }
        }

        private void Exchange()
        {
            HttpCmdStats.RequestTotal++;

            var webRequest = Request.BuildWebRequest();
            if (Timeout > 0)
            {
                webRequest.Timeout = Timeout;
            }
            lock (_sync)
            {
                if (ExplicitlyAborted)
                {
                    throw AbortedException();
                }
                _webRequest = webRequest;
            }

            try
            {
                var body = Request.HttpBody;
                if (body != null && webRequest.Method != "GET")
                {
                    webRequest.ContentLength = body.Length;
                    using (var stream = webRequest.GetRequestStream())
                    {
                        stream.Write(body, 0, body.Length);
                    }
                }

                HttpWebResponse webResponse;
                try
                {
                    // The asynchronous call is the one that Abort can stop.
                    webResponse = (HttpWebResponse) webRequest.EndGetResponse(webRequest.BeginGetResponse(null, null));
                }
                catch (WebException e)
                {
                    if (ExplicitlyAborted)
                    {
                        throw AbortedException();
                    }
                    throw TransportException(e);
                }

                using (webResponse)
                {
                    HttpCmdStats.ResponseLength += Response.Init(webResponse);
                }
            }
            finally
            {
                lock (_sync)
                {
                    _webRequest = null;
                }
            }
        }

        /// <summary>
        /// Only transport failures with no answer from the server are sent again.
        /// </summary>
        private bool CanRetry(Exception e)
        {
            if (!AllowHttpRetry || ExplicitlyAborted || _retries >= RetryCount)
            {
                return false;
            }

            var webException = e as WebException;
            if (webException == null || webException.Response != null)
            {
                return false;
            }

            switch (webException.Status)
            {
                case WebExceptionStatus.ConnectFailure:
                case WebExceptionStatus.NameResolutionFailure:
                case WebExceptionStatus.SendFailure:
                case WebExceptionStatus.ReceiveFailure:
                case WebExceptionStatus.ConnectionClosed:
                case WebExceptionStatus.KeepAliveFailure:
                case WebExceptionStatus.Timeout:
                    return true;
                default:
                    return false;
            }
        }

        /// <summary>
        /// An exception thrown by OnHttpOk (a bad body, a failed parse) turns the result into an
        /// error; OnHttpFinished runs in every case.
        /// </summary>
        private void Finish(Exception error, bool fromCommandCache)
        {
            if (error != null)
            {
                HttpCmdStats.RequestFailed++;
                Guard(() => OnHttpError(error));
            }
            else
            {
                try
                {
                    OnHttpOk(fromCommandCache);
                }
                catch (Exception e)
                {
                    HttpCmdStats.RequestFailed++;
                    Guard(() => OnHttpError(e));
                }
            }

            Guard(OnHttpFinished);
        }

        private static void Guard(Action action)
        {
            try
            {
                action();
            }
            catch (Exception e)
            {
                UnityEngine.Debug.LogException(e);
            }
        }

        /// <summary>
        /// A failure to reach the server comes as a WebException with the socket error as its inner
        /// exception and the status that names it, as the error handlers read it.
        /// </summary>
        private static WebException TransportException(WebException e)
        {
            var socketException = e.InnerException as SocketException ??
                                  (e.InnerException == null ? null : e.InnerException.InnerException as SocketException);
            if (e.Response != null || socketException == null || e.InnerException == socketException)
            {
                return e;
            }

            WebExceptionStatus status;
            switch (socketException.SocketErrorCode)
            {
                case SocketError.HostNotFound:
                case SocketError.TryAgain:
                case SocketError.NoData:
                    status = WebExceptionStatus.NameResolutionFailure;
                    break;
                case SocketError.TimedOut:
                    status = WebExceptionStatus.Timeout;
                    break;
                default:
                    status = WebExceptionStatus.ConnectFailure;
                    break;
            }
            return new WebException(e.Message, socketException, status, null);
        }

        private static WebException AbortedException()
        {
            return new WebException("The request was aborted", WebExceptionStatus.RequestCanceled);
        }
    }
}
