// Stand-in for the help desk REST client KayakoClient (namespace KayakoRestApi): talks to the
// in-memory HelpDesk at its URL, as the user of its device.
namespace KayakoRestApi
{
    public class KayakoClient
    {
        public KayakoClient(string deviceGuid, string apiKey, string secretKey, string url)
        {
            Extensions = new ClientExtensions(HelpDesk.At(url), deviceGuid);
        }

        public ClientExtensions Extensions { get; private set; }
    }
}
