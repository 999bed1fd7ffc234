/*
 * Auth-server command "SetDeviceToken" that sends the device OS id from the app settings together
 * with the given token and expects no result (Void); its hooks only write log lines, and the token
 * itself is logged before sending.
 */
using System.Reflection;
using Assets.Model.Base.Common.Logging;
using Assets.Model.Base.Common.Settings;
using Assets.Model.Base.Network.AuthServer;
using Assets.Model.Base.Network.GameServer;
using Assets.Model.Base.Network.GameServer.Dto;
using Json;

namespace Assets.Model.Base.Gameplay.Login
{
    public class SetDeviceTokenAuthCmd : AuthCmd<SetDeviceTokenAuthCmd.Input, Void>
    {
        private static readonly ILog Log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        public SetDeviceTokenAuthCmd(string token)
        {
            // Built once in the constructor; Init stores it as the request DTO that OnStarting
            // later reads back to log the token.
            var dto = new SetDeviceTokenAuthCmd.Input
            {
                DeviceType = AppModel.Settings.Device.DeviceType,
                DeviceToken = token
            };
            this.Init("SetDeviceToken", dto);
        }

        protected override bool OnStarting()
        {
            SetDeviceTokenAuthCmd.Log.InfoFormat("Sending token: {0}", this.Request.Dto.DeviceToken);
            return false;
        }

        protected override void OnOk()
        {
            SetDeviceTokenAuthCmd.Log.Info("Token successfully sent");
        }

        protected override void OnError(FaultDto faultDto)
        {
            SetDeviceTokenAuthCmd.Log.WarnFormat("{0}: ERROR, FaultDto - {1}", new object[] { this.Request.Tag, this.Response.FaultDto.ToString() });
        }

        public class Input
        {
            [JsonAttribute("d")]
            public DeviceOSId DeviceType;
            [JsonAttribute("t")]
            public string DeviceToken;
        }
    }
}
