/*
 * Fetches a cross-promotion from a configured service for this device, stores it as Current and
 * announces each replacement through the CurrentChanged event. SendOpenEvent does nothing until a
 * fetch has stored a promo, because the open-event link comes from that stored promo.
 */
using System.Reflection;
using Assets.Dependencies.Helpers;
using Assets.Model.Base.Common.Events;
using Assets.Model.Base.Common.Logging;
using Assets.Model.Base.Network.PromoServer;
using Assets.Plugins.Runtime.Library.Extensions;

namespace Assets.Model.Base.Common.CrossPromo
{
    public class CrossPromoManager
    {
        private static readonly ILog Log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        public UserEvent CurrentChanged = new UserEvent(typeof(CrossPromoManager).Name + ".CurrentChanged");

        public CrossPromo Current { get; private set; }

        public void CheckCrossPromo()
        {
            var url = AppModel.Settings.Features.CrossPromoServiceUrl;
            var deviceId = string.Empty;
            deviceId = DeviceManager.RequestGoogleAdvertisingId();

            // Without a service URL or an advertising id no request is made, and Current keeps its
            // previous value.
            if (url.IsNullOrEmpty() || deviceId.IsNullOrEmpty()) return;

            new CheckCrossPromoCmd(url, deviceId)
                .IfOk(cmd =>
                    {
                        var output = cmd.Response.Dto;
                        // An OK response with no body leaves the existing promo in place and
                        // raises no event.
                        if (output == null) return;

                        var crossPromo = new CrossPromo
                            {
                                CallToAction = output.Text,
                                TextureUrl = output.ImageUri,
                                DestinationUrl = output.RedirectUri,
                                OpenEventLink = output.OpenEventLink
                            };
                        // Each successful response with a body replaces the whole promo and raises
                        // the event, even when its fields match the old one.
                        SetPromo(crossPromo);
                    })
                .Execute();
        }

        public void SendOpenEvent()
        {
            if (Current == null) return;

            if (Current.OpenEventLink.IsNullOrEmpty())
            {
                Log.Error("CrossPromoManager.SendOpenEvent: coudn't send open event because OpenEventLink is null or empty");
                return;
            }

            new SendOpenEventCmd(Current.OpenEventLink)
                .Execute();
        }

        private void SetPromo(CrossPromo crossPromo)
        {
            // Current is assigned before the event is queued, so handlers read the new promo.
            Current = crossPromo;
            CurrentChanged.Enqueue();
        }
    }
}
