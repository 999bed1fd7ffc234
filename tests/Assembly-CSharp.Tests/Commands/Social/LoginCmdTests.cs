using System.Collections.Generic;
using System.Linq;
using Assembly_CSharp.Tests.Session;
using Assets.Dependencies.Helpers;
using Assets.Model.Base;
using Assets.Model.Base.Common.Analytics;
using Assets.Model.Base.Gameplay.Login;
using Assets.Model.Base.Gameplay.Static;
using Xunit;

namespace Assembly_CSharp.Tests.Commands.Social
{
	/// <summary>
	/// The sign-in side commands past the start: user agreements, game servers, the forum key,
	/// the push token and the static data.
	/// </summary>
	[Collection("Shared model state")]
	public class LoginCmdTests : IClassFixture<FreshStart>
	{
		[Fact]
		public void SignInAtTheStartSentTheBundleAndDeviceAndKeptTheSessionAndTheStaticData()
		{
			var account = SignedInSession.Account;

			// The SignIn2 body carries the bundle as "bn" and the device id as ".ud".
			var sent = Sent.Body("SignIn2");
			Assert.Equal(SignedInSession.Run(() => AppModel.Settings.AppBundleName), (string)sent["bn"]);
			Assert.Equal(SignedInSession.Run(() => DeviceManager.GetDeviceUniqueIdentifier()), (string)sent[".ud"]);
			Assert.Equal(account.SessionId, SignedInSession.Run(() => AppModel.Settings.GameServer.Credentials.SessionId));
			Assert.NotNull(SignedInSession.Run(() => StaticData.Current));
			// The static data cache knows at least one hash.
			Assert.NotEmpty(SignedInSession.Run(() => new StaticDataCache().GetKnownHashes()));
		}

		[Fact]
		public void AcceptingUserAgreementsSendsThemAndReadsTheToken()
		{
			SignedInSession.SetNextAnswer("AcceptUserAgreement", "{\"t\":\"agreed-1\"}");

			AcceptUserAgreementCmd cmd = null;
			Assert.True(SignedInSession.Execute(() => cmd = new AcceptUserAgreementCmd(new List<int> { 1, 3 })));

			// The body of AcceptUserAgreement is the id list itself.
			Assert.Equal(new[] { 1, 3 }, Sent.Body("AcceptUserAgreement").Select(a => (int)a));
			Assert.Equal("agreed-1", cmd.Response.Dto.Token);
		}

		[Fact]
		public void GameServersListComesFromTheAuthServerWithTheAccountsKeys()
		{
			GetGameServersCmd cmd = null;
			Assert.True(SignedInSession.Execute(() => cmd = new GetGameServersCmd()));

			// The auth call names the account in the signin-userId header.
			Assert.Equal(SignedInSession.Account.Id.ToString(), SignedInSession.LastCall("GetGameServers").Header("signin-userId"));
			// Single throws unless the list holds exactly one server.
			Assert.Equal(SignedInSession.Servers.Game.Address, cmd.Response.Dto.Single().SegmentUrl);
		}

		[Fact]
		public void ForumLinkOpensWithTheSocialIdAndTheForumKey()
		{
			SignedInSession.Servers.Auth.SetNextAnswer("GetForumKey", "{\"f\":\"key-7\"}");
			// Since reads only the console lines logged after this mark.
			var mark = ConsoleLog.Instance.Count;
			var socialId = SignedInSession.Run(() => { using (var user = AppModel.ReadUser()) return user.RawSocialData.SocialId; });

			SignedInSession.Run(() => AnalyticsManager.OpenUrl("https://help.example/forum/topic"));

			var opened = "Application.OpenURL: https://help.example/forum/topic?socialId=" + socialId + "&forumKey=key-7";
			// The link opens only after the auth server answers with the key, so the session is
			// stepped until the expected line appears.
			SignedInSession.StepUntil(() => ConsoleLog.Instance.Since(mark).Contains(opened), "the forum link to open");
		}

		[Fact]
		public void ResettingToAGuestDropsTheStoredFacebookLogin()
		{
			// Each reset is followed by restoring the kept credentials; what the resets stored is
			// then loaded, and saving as Authorized puts the store back.
			var stored = SignedInSession.Run(() =>
			{
				var authServer = AppModel.Settings.AuthServer;
				var kept = authServer.Credentials;
				authServer.ResetCredentialsTo(AuthenticateUtils.AccountType.Authorized);
				authServer.Credentials = kept;
				authServer.ResetCredentialsTo(AuthenticateUtils.AccountType.Guest);
				authServer.Credentials = kept;
				authServer.ServerToSelect = null;
				var loaded = AuthenticateUtils.LoadCredentials();
				AuthenticateUtils.SaveCredentials(AuthenticateUtils.AccountType.Authorized);
				return loaded;
			});

			// Passes when nothing is stored or the stored login does not use Facebook.
			Assert.False(stored != null && stored.ShouldUseFacebook);
		}

		[Fact]
		public void PushTokenIsSentToTheAuthServerWithTheDeviceType()
		{
			Assert.True(SignedInSession.Execute(() => new SetDeviceTokenAuthCmd("push-token-1")));

			var sent = Sent.Body("SetDeviceToken");
			Assert.Equal("push-token-1", (string)sent["t"]);
			// The device type is compared as its number.
			Assert.Equal((int)SignedInSession.Run(() => AppModel.Settings.Device.DeviceType), (int)sent["d"]);
		}

		[Fact]
		public void StaticDataIsGotByItsHashAndReplacesTheCurrentOne()
		{
			var before = SignedInSession.Run(() => StaticData.Current);

			Assert.True(SignedInSession.Execute(() => new GetStaticDataCmd("hash-1")));

			var call = SignedInSession.LastCall("Client.GetStaticData");
			Assert.Equal("GET", call.HttpMethod);
			// A GET that puts the hash, JSON-quoted, into the "data" query value.
			Assert.Equal("\"hash-1\"", call.Query["data"]);
			var after = SignedInSession.Run(() => StaticData.Current);
			// A different object shows the fetched data replaced the current one.
			Assert.NotSame(before, after);
			Assert.NotNull(after);
		}
	}
}
