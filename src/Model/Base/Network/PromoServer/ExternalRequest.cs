/*
 * GET-only request whose Url is a format string. Its {0} placeholder is filled once, just before
 * the web request is built, with Ifa, or Aid when Ifa is empty, or an empty string when both are
 * empty. OnSending is a subclass hook that runs before that formatting, so it can still set Ifa or
 * Aid.
 */
using Assets.Model.Base.Network.HttpServer;

namespace Assets.Model.Base.Network.PromoServer
{
    public class ExternalRequest : HttpRequest
    {
        private bool _built;

        public ExternalRequest(string url)
        {
            Url = url;
            HttpMethod = "GET";
            Tag = "ExternalRequest";
        }

        public string Ifa { get; set; }

        public string Aid { get; set; }

        protected virtual void OnSending()
        {
        }

        protected sealed override void OnPreBuildWebRequest()
        {
            // Runs on every call, even when the request was already built.
            AppModel.Debug.CommandProcess();

            // Keeps Url from being formatted twice when the request is built again.
            if (_built)
            {
                return;
            }

            OnSending();

            if (HttpMethod == "GET")
            {
                InitGet();
            }
            else
            {
                // Any method other than GET throws here.
                throw new System.NotSupportedException("POST nod supported");
            }

            _built = true;
        }

        private void InitGet()
        {
            string id = string.Empty;

            if (!string.IsNullOrEmpty(Ifa))
            {
                id = Ifa;
            }
            else if (!string.IsNullOrEmpty(Aid))
            {
                id = Aid;
            }


            // Example: a Url of "promo?id={0}" with Ifa "abc" becomes "promo?id=abc". Any other
            // braces in Url must be escaped for string.Format, or it throws FormatException.
            Url = string.Format(Url, id);
        }
    }
}
