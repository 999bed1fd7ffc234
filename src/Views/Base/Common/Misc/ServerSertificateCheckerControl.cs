/*
 * Returns the list of expiring certificates as this control's development warning, asking
 * HttpsHandler once and reusing the cached string afterwards.
 */
using Assets.Model.Base.Network.HttpServer;

namespace Assets.Views.Base.Common.Misc
{
    public class ServerSertificateCheckerControl : DevelopmentWarningMessageControl
    {
        private string _cached;

        protected override string GetWarningString()
        {
            return _cached ?? (_cached = HttpsHandler.GetExpiringCertificates());
        }
    }
}
