/*
 * Tests for the tracking and logging commands, which only send data. Each test executes a command
 * through the signed-in session and inspects the request recorded under the server method's name;
 * no user state is checked or changed.
 */
using System;
using System.Collections.Generic;
using Assembly_CSharp.Tests.Session;
using Assets.Model.Base.Gameplay;
using Assets.Model.Base.Gameplay.Achievements;
using Assets.Model.Base.Gameplay.Tracking;
using Newtonsoft.Json.Linq;
using Xunit;

namespace Assembly_CSharp.Tests.Commands.World
{
    [Collection("Shared model state")]
    public class TrackingCmdTests : IClassFixture<FreshStart>
    {
        [Fact]
        public void TrackUserSignInSendsTheUrlParametersAndTheDevice()
        {
            // The URL parameters go under "l" exactly as given, while the device data under "c"
            // only has to be a JSON object.
            Assert.True(SignedInSession.Execute(() => new TrackUserSignInCmd("ref=mail")));

            var sent = World.Sent("TrackUserSignIn");
            Assert.Equal("ref=mail", (string)sent["l"]);
            Assert.IsType<JObject>(sent["c"]);
        }

        [Fact]
        public void LogNotificationClientActionSendsTheAction()
        {
            // The type id goes under "t" and the campaign id under "c". The InGame enum is sent as
            // its number, expected to be 3, under "a", and the local flag goes under "l".
            Assert.True(SignedInSession.Execute(() => new LogNotificationClientActionCmd(12, 3, PushNotificationClientActionId.InGame, true, new DateTime(2026, 1, 2, 0, 0, 0, DateTimeKind.Utc))));

            var sent = World.Sent("NotificationManager.LogNotificationClientAction");
            Assert.Equal(12, (int)sent["t"]);
            Assert.Equal(3, (int)sent["c"]);
            Assert.Equal(3, (int)sent["a"]);
            Assert.True((bool)sent["l"]);
        }

        [Fact]
        public void LogNotificationClientActionsSendsEveryAction()
        {
            // As AnalyticsManager gathers the device's notifications.
            var actions = new List<LogNotificationClientActionCmd.Input>
            {
                new LogNotificationClientActionCmd.Input { PushNotificationTypeId = 7, ClientStatus = PushNotificationClientActionId.LaunchAfterNotificationClick },
                new LogNotificationClientActionCmd.Input { PushNotificationTypeId = 8, CampaignId = 4, IsLocal = true }
            };

            Assert.True(SignedInSession.Execute(() => new LogNotificationClientActionsCmd(actions)));

            // The inputs go as a list under "a", in the order given. Fields an input leaves unset
            // are not checked.
            var sent = World.Sent("NotificationManager.LogNotificationClientActions")["a"];
            Assert.Equal(new[] { 7, 8 }, new[] { (int)sent[0]["t"], (int)sent[1]["t"] });
            // LaunchAfterNotificationClick is sent as 1, and the second input's campaign id 4 goes
            // under "c".
            Assert.Equal(1, (int)sent[0]["a"]);
            Assert.Equal(4, (int)sent[1]["c"]);
        }

        [Fact]
        public void ReadAchievementSendsTheTypeAndLevel()
        {
            // The achievement type is sent as its numeric value under "i", expected to be 3 for
            // ReinforcementsSent, and the level under "l".
            Assert.True(SignedInSession.Execute(() => new ReadAchievementCmd(AchievementTypeId.ReinforcementsSent, 2)));

            var sent = World.Sent("ReadAchievement");
            Assert.Equal(3, (int)sent["i"]);
            Assert.Equal(2, (int)sent["l"]);
        }
    }
}
