/*
 * Sends a request to the given open-event URL; the OK handler is empty, so the reply is ignored.
 */
using Assets.Model.Base.Network.PromoServer;

namespace Assets.Model.Base.Common.CrossPromo
{
    public class SendOpenEventCmd : ExternalCmd<CheckCrossPromoCmd.Output>
    {
        public SendOpenEventCmd(string url)
        {
            Init(url);
        }

        protected override void OnOk()
        {
        }

        public class Output { }
    }
}
