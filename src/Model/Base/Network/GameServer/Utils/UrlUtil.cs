namespace Assets.Model.Base.Network.GameServer.Utils
{
    public static class UrlUtil
    {
        /// <summary>
        /// Turns a server address ("host:port", or a URL) into a URL ending in the path, e.g.
        /// "game:8080" and "segment.ashx" give "http://game:8080/segment.ashx"; an address with a
        /// scheme keeps it. No address gives null.
        /// </summary>
        public static string MakeUrl(string address, string path = null)
        {
            if (string.IsNullOrEmpty(address))
            {
                return null;
            }

            var url = address.Contains("://") ? address : "http://" + address;
            if (!url.EndsWith("/"))
            {
                url += "/";
            }
            return string.IsNullOrEmpty(path) ? url : url + path.TrimStart('/');
        }
    }
}
