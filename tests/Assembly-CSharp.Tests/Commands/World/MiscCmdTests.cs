/*
 * Tests the locale, notification settings, auto-hide troop kinds and cyborg commands on a fresh
 * start. Each test checks what its command sends and the settings or user data it changes. Tests
 * that change shared settings or friend lists put them back in a finally block, so later tests in
 * the collection see them as before.
 */
using System.Collections.Generic;
using Assembly_CSharp.Tests.Session;
using Assets.Model.Base;
using Assets.Model.Base.Gameplay.Common.SceneObjectTypes.Info;
using Assets.Model.Base.Gameplay.Misc;
using Xunit;

namespace Assembly_CSharp.Tests.Commands.World
{
    [Collection("Shared model state")]
    public class MiscCmdTests : IClassFixture<FreshStart>
    {
        [Fact]
        public void SetUserLocaleTakesTheLocaleOnceTheServerAcceptsIt()
        {
            // Saved so the finally block can restore it even when an assertion fails.
            var locale = SignedInSession.Run(() => AppModel.Settings.GameServer.Credentials.Locale);
            try
            {
                Assert.True(SignedInSession.Execute(() => new SetUserLocaleCmd("de-DE")));

                Assert.Equal("de-DE", (string)World.Sent("SetUserLocale"));
                Assert.Equal("de-DE", SignedInSession.Run(() => AppModel.Settings.GameServer.Credentials.Locale));
            }
            finally
            {
                SignedInSession.Run(() => AppModel.Settings.GameServer.Credentials.UpdateLocale(locale));
            }
        }

        [Fact]
        public void SetNotificationSettingsSendsTheSettings()
        {
            Assert.True(SignedInSession.Execute(() => new SetNotificationSettingsCmd(new Dictionary<int, int> { { 4, 1 } })));

            // The dictionary's int key goes out as the string "4" in the sent settings.
            Assert.Equal(1, (int)World.Sent("UnityNotificationManager.SaveSettings")["s"]["4"]);
        }

        [Fact]
        public void SetNotAutoHideKeepsTheTroopKindsShown()
        {
            var kinds = new List<TroopsKindId> { TroopsKindId.Recon };

            Assert.True(SignedInSession.Execute(() => new SetNotAutoHideCmd(kinds)));

            // Recon goes out as its integer value, 2.
            Assert.Equal(2, (int)World.Sent("SetNotAutoHide")["a"][0]);
            Assert.Equal(kinds, World.Read(u => u.Sector.TroopsKindIdsNotAutoHide));
        }
    
        [Fact]
        public void CreateCyborgTurnsTheFriendIntoACyborgTroop()
        {
            // Counted before the command, so the assertion checks for exactly one more.
            var troops = CyborgTroops();

            Assert.True(SignedInSession.Execute(() => new CreateCyborgCmd(5201)));

            Assert.Equal(5201, (long)World.Sent("CreateCyborg")["u"]);
            Assert.Equal(troops + 1, CyborgTroops());
            Assert.Contains(5201L, World.Read(u => u.RawGameData.CyborgData.CyborgUserIds));
        }

        [Fact]
        public void CreateCyborgForUserMarksTheFriendServedToday()
        {
            Assert.True(SignedInSession.Execute(() => new CreateCyborgForUserCmd(5202)));

            Assert.Equal(5202, (long)World.Sent("CreateCyborgForUser")["u"]);
            Assert.True(World.Read(u => u.CyborgData.IsCyborgCreatedFor(5202)));
        }

        [Fact]
        public void CreateAllCyborgsTakesTheFriendsWithoutACyborgUpToTheMutagenLeft()
        {
            // Two cyborgs a day; four friends, one of them with a cyborg already.
            World.Edit(u =>
            {
                // Nothing has been created today yet, and only 5301 already has a cyborg.
                u.RawGameData.CyborgData.TodayCyborgsCreatedByMe = 0;
                u.RawGameData.CyborgData.CyborgUserIds.Clear();
                u.RawGameData.CyborgData.CyborgUserIds.Add(5301);
                u.RawGameData.KnownUsersData.FriendUserIds = new List<long> { 5301, 5302, 5303, 5304 };
                u.FriendIds.AddRange(new long[] { 5301, 5302, 5303, 5304 });
            });
            var troops = CyborgTroops();
            try
            {
                Assert.True(SignedInSession.Execute(() => new CreateAllCyborgsCmd()));

                // 5301 is skipped because it has a cyborg, and the two a day go to 5302 and 5303.
                // That leaves 5304 out and the mutagen at 0.
                Assert.Equal(new long[] { 5302, 5303 }, World.Sent("CreateAllCyborgs")["u"].ToObject<long[]>());
                Assert.Equal(troops + 2, CyborgTroops());
                Assert.Equal(0, World.Read(u => u.CyborgData.MutagenCount));
            }
            finally
            {
                World.Edit(u =>
                {
                    u.RawGameData.KnownUsersData.FriendUserIds.Clear();
                    u.FriendIds.Clear();
                });
            }
        }

        private static long CyborgTroops()
        {
            // Zero when the user has no troops of that type yet.
            return World.Read(u => u.Troops.Get().CountByType.TryGetValue(33, out var count) ? count : 0);
        }
    }
}
