// Stand-in for the HTTP front of the game's servers: one call as a server reads it.
using System.Collections.Specialized;

namespace Servers
{
    /// <summary>
    /// One request as the server reads it.
    /// </summary>
    public class Call
    {
        public string HttpMethod;
        public string Method;
        public NameValueCollection Headers;
        public NameValueCollection Query;
        public string Body;

        public string Header(string name)
        {
            return Headers[name];
        }
    }
}
