/*
 * Exercises the cross promotion commands against the session's auth server, which answers
 * whichever call the URL's method query names. PromoUrl builds a format string, and the command
 * fills its {0} with the advertising id. Each test queues answers, executes the commands, and then
 * reads the recorded call or counts the calls.
 */
using Assembly_CSharp.Tests.Session;
using Assets.Model.Base.Common.CrossPromo;
using Xunit;

namespace Assembly_CSharp.Tests.Commands.Social
{
	/// <summary>
	/// The cross promotion commands call the promo service's address (a format that takes the
	/// advertising id), here the auth stand-in's, which answers a call named in its query.
	/// </summary>
	[Collection("Shared model state")]
	public class CrossPromoCmdTests : IClassFixture<FreshStart>
	{
		private static string PromoUrl(string method)
		{
			// The "{0}" is left in place for the command to format with the advertising id, as the
			// aid query check shows.
			return SignedInSession.Servers.Auth.Url + "/promo?method=" + method + "&aid={0}";
		}

		[Fact]
		public void PromoCheckSendsTheAdvertisingIdAndReadsTheOffer()
		{
			SignedInSession.Servers.Auth.SetNextAnswer("Promo.Check", "{\"i\":\"img.png\",\"l\":\"https://promo.example/go\",\"t\":\"Play\",\"o\":\"https://promo.example/open\"}");

			CheckCrossPromoCmd cmd = null;
			Assert.True(SignedInSession.Execute(() => cmd = new CheckCrossPromoCmd(PromoUrl("Promo.Check"), "ad-1")));

			var call = SignedInSession.LastCall("Promo.Check");
			Assert.Equal("GET", call.HttpMethod);
			Assert.Equal("ad-1", call.Query["aid"]);
			var offer = cmd.Response.Dto;
			// The four offer fields come from answer keys i, l, t and o, in that order.
			Assert.Equal(new[] { "img.png", "https://promo.example/go", "Play", "https://promo.example/open" }, new[] { offer.ImageUri, offer.RedirectUri, offer.Text, offer.OpenEventLink });
		}

		[Fact]
		public void OpenEventCallsTheOffersLinkAndAFaultEndsItWithAnError()
		{
			// Counted first because earlier tests add to the same recorded calls.
			var calls = Sent.Count("Promo.Open");
			SignedInSession.Servers.Auth.SetNextAnswer("Promo.Open", "{}");
			// Two answers are queued for the same call and used in order: success for the first
			// command and a fault for the second.
			SignedInSession.Servers.Auth.SetNextAnswer("Promo.Open", Servers.Faults.Text(0, "gone"));

			Assert.True(SignedInSession.Execute(() => new SendOpenEventCmd(PromoUrl("Promo.Open"))));
			Assert.False(SignedInSession.Execute(() => new SendOpenEventCmd(PromoUrl("Promo.Open"))));

			// The failing call is still sent, so both calls count.
			Assert.Equal(calls + 2, Sent.Count("Promo.Open"));
		}
	}
}
