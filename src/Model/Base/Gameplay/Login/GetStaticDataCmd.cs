/*
 * Game command "Client.GetStaticData" that is sent by HTTP GET without a response signature check;
 * a null hash is sent as an empty string, and on success the result replaces StaticData.Current.
 */
using Assets.Model.Base.Gameplay.Static;
using Assets.Model.Base.Network.GameServer;

namespace Assets.Model.Base.Gameplay.Login
{
    public class GetStaticDataCmd : GameCmd<string, StaticData>
    {
        public GetStaticDataCmd(string staticDataHash = null)
        {
            this.Init("Client.GetStaticData", staticDataHash ?? string.Empty).IgnoreResponseSignature().UseHttpGet();
        }

        protected override void OnOk(StaticData result)
        {
            StaticData.Current = result;
        }
    }
}
