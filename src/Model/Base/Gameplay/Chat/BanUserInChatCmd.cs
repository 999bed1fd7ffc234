/*
 * Sends a request to ban a user from chat for the given hours with a reason; OnOk does nothing, so
 * success leaves local state unchanged.
 */
using Assets.Model.Base.Network.GameServer;

namespace Assets.Model.Base.Gameplay.Chat {
	public class BanUserInChatCmd : GameCmdNoResult<BanUserInChatCmd.Input> {
		public BanUserInChatCmd(long userId, int banHours, string banReason) {
			Init("BanUserInChat", new Input {
				UserId = userId,
				BanHours = banHours,
				BanReason = banReason
			});
	    }
        protected override void OnOk() {}


        public class Input {

            [Json.Json("i")]
            public long UserId;

            [Json.Json("h")]
            public int BanHours;

            [Json.Json("r")]
            public string BanReason;
        }
	}
}
