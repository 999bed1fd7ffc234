/*
 * Holds one cross-promo offer, usable only when all four strings are non-null and non-empty.
 */
using Assets.Plugins.Runtime.Library.Extensions;

namespace Assets.Model.Base.Common.CrossPromo {
	public class CrossPromo {
		public string CallToAction;
		public string TextureUrl;
		public string DestinationUrl;
		public string OpenEventLink;

		public bool IsAvailable() {
			return !CallToAction.IsNullOrEmpty() && !TextureUrl.IsNullOrEmpty() && !DestinationUrl.IsNullOrEmpty() && !OpenEventLink.IsNullOrEmpty();
		}
	} 
}
