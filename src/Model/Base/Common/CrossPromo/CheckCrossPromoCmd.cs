/*
 * Cross-promo request command: the constructor initializes the request for a URL and sets its Aid
 * to the advertising id, and Output maps the reply's short JSON keys.
 */
using Assets.Model.Base.Network.PromoServer;
using Json;

namespace Assets.Model.Base.Common.CrossPromo {
	public class CheckCrossPromoCmd : ExternalCmd<CheckCrossPromoCmd.Output> {
		public CheckCrossPromoCmd(string url, string advertisingId) {
			var request = Init(url);
			request.Aid = advertisingId;
		}

		protected override void OnOk() {}

		public class Output {
			[Json("i")] public string ImageUri;
			[Json("l")] public string RedirectUri;
			[Json("t")] public string Text;
			[Json("o")] public string OpenEventLink;
		}
	}
}
