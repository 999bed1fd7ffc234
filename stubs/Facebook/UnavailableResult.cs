// Stand-in for the Facebook SDK's results (Facebook.Unity): off a device every dialog is
// cancelled and every request fails, so a result carries either the cancel flag or an error.
using System.Collections.Generic;
using UnityEngine;

namespace Facebook.Unity
{
    internal class UnavailableResult : ILoginResult, IGraphResult, IAppRequestResult
    {
        private UnavailableResult(string error, bool cancelled)
        {
            Error = error;
            Cancelled = cancelled;
            ResultDictionary = new Dictionary<string, object>();
            if (cancelled)
            {
                ResultDictionary["cancelled"] = true;
            }
            else
            {
                ResultDictionary["error"] = error;
            }
        }

        public static UnavailableResult Cancel()
        {
            return new UnavailableResult(null, true);
        }

        public static UnavailableResult Fail(string error)
        {
            return new UnavailableResult(error, false);
        }

        public string Error { get; private set; }

        public IDictionary<string, object> ResultDictionary { get; private set; }

        public string RawResult { get { return null; } }

        public bool Cancelled { get; private set; }

        public AccessToken AccessToken { get { return null; } }

        public IList<object> ResultList { get { return null; } }

        public Texture2D Texture { get { return null; } }

        public string RequestID { get { return null; } }

        public IEnumerable<string> To { get { return null; } }
    }
}
