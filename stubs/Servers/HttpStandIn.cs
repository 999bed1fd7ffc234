// Stand-in for the HTTP front of the game's servers: listens on 127.0.0.1, reads a call (its
// method from the "server-method" header of a POST or the "method" field of a GET's query), hands
// it to the server and writes the answer back as UTF-8 JSON text, gzip-packed when the client
// accepts gzip. It keeps each call it read, and the answers a host set for a method's next calls.
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading.Tasks;
using System.Web;

namespace Servers
{
    public abstract class HttpStandIn : IDisposable
    {
        private readonly HttpListener _listener = new HttpListener();
        private readonly List<Call> _calls = new List<Call>();
        private readonly Dictionary<string, Queue<string[]>> _nextAnswers = new Dictionary<string, Queue<string[]>>();

        /// <summary>
        /// Port 0 takes a free one.
        /// </summary>
        protected HttpStandIn(int port)
        {
            Port = port == 0 ? FreePort() : port;
            _listener.Prefixes.Add("http://127.0.0.1:" + Port + "/");
        }

        public int Port { get; private set; }

        /// <summary>
        /// "host:port", as the servers name each other.
        /// </summary>
        public string Address
        {
            get { return "127.0.0.1:" + Port; }
        }

        /// <summary>
        /// The calls read so far, oldest first.
        /// </summary>
        public Call[] Calls
        {
            get
            {
                lock (_calls)
                {
                    return _calls.ToArray();
                }
            }
        }

        /// <summary>
        /// The answer to the next call of the method, in place of the one the server makes: the
        /// JSON value its command reads, or a fault (Faults.Text), with the user's data (JSON) that
        /// the answer carries as a full refresh of the user, or none. Several wait in turn.
        /// </summary>
        public void SetNextAnswer(string method, string text, string userData = null)
        {
            lock (_nextAnswers)
            {
                Queue<string[]> answers;
                if (!_nextAnswers.TryGetValue(method, out answers))
                {
                    answers = new Queue<string[]>();
                    _nextAnswers.Add(method, answers);
                }
                answers.Enqueue(new[] { text, userData });
            }
        }

        public void Start()
        {
            _listener.Start();
            Task.Run(Listen);
        }

        public void Dispose()
        {
            _listener.Close();
        }

        /// <summary>
        /// The answer's text: JSON, a signed JSON or "e" and a fault.
        /// </summary>
        protected abstract string Answer(Call call);

        /// <summary>
        /// The answer set for this call of the method, or null.
        /// </summary>
        /// <summary>
        /// Drops the answers set for calls that have not come.
        /// </summary>
        public void ForgetNextAnswers()
        {
            lock (_nextAnswers)
            {
                _nextAnswers.Clear();
            }
        }

        protected string TakeNextAnswer(string method)
        {
            string userData;
            return TakeNextAnswer(method, out userData);
        }

        protected string TakeNextAnswer(string method, out string userData)
        {
            lock (_nextAnswers)
            {
                Queue<string[]> answers;
                var next = method != null && _nextAnswers.TryGetValue(method, out answers) && answers.Count > 0 ? answers.Dequeue() : new string[2];
                userData = next[1];
                return next[0];
            }
        }

        protected void Log(string format, params object[] args)
        {
            Console.WriteLine("[" + GetType().Name + "] " + string.Format(format, args));
        }

        private async Task Listen()
        {
            while (_listener.IsListening)
            {
                HttpListenerContext context;
                try
                {
                    context = await _listener.GetContextAsync();
                }
                catch (Exception)
                {
                    return;
                }
                _ = Task.Run(() => Serve(context));
            }
        }

        private void Serve(HttpListenerContext context)
        {
            var request = context.Request;
            var response = context.Response;
            try
            {
                string body;
                using (var reader = new StreamReader(request.InputStream, Encoding.UTF8))
                {
                    body = reader.ReadToEnd();
                }

                var query = HttpUtility.ParseQueryString(request.Url.Query);
                var call = new Call
                {
                    HttpMethod = request.HttpMethod,
                    Headers = request.Headers,
                    Query = query,
                    Method = request.HttpMethod == "GET" ? query["method"] : request.Headers["server-method"],
                    Body = request.HttpMethod == "GET" ? query["data"] : body
                };

                lock (_calls)
                {
                    _calls.Add(call);
                }

                string text;
                try
                {
                    text = Answer(call);
                }
                catch (Exception e)
                {
                    Log("{0}: {1}", call.Method, e);
                    text = Faults.Text(0, e.Message);
                }

                var data = Encoding.UTF8.GetBytes(text);
                var acceptEncoding = request.Headers["Accept-Encoding"];
                if (acceptEncoding != null && acceptEncoding.Contains("gzip"))
                {
                    using (var packed = new MemoryStream())
                    {
                        using (var gzip = new GZipStream(packed, CompressionMode.Compress))
                        {
                            gzip.Write(data, 0, data.Length);
                        }
                        data = packed.ToArray();
                    }
                    response.AddHeader("Content-Encoding", "gzip");
                }

                response.StatusCode = 200;
                response.ContentType = "application/json; charset=utf-8";
                response.ContentLength64 = data.Length;
                response.OutputStream.Write(data, 0, data.Length);
            }
            catch (Exception e)
            {
                Log("{0}", e);
                response.StatusCode = 500;
            }
            finally
            {
                response.Close();
            }
        }

        private static int FreePort()
        {
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            var port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            return port;
        }
    }
}
