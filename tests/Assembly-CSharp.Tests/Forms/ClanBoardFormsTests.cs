/*
 * Tests the clan board forms on the wall of an alliance the user leads: global event details, the
 * help tab's resource request and the troops review. Each test runs inside an OwnAlliance block
 * and adds wall messages straight into the user's alliance wall through EditUser. It then opens a
 * form on a message id or a tab and reads the context's bound values. The global event test also
 * replaces the wall settings in static data and restores them in finally, after the OwnAlliance
 * block has been disposed.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Assembly_CSharp.Tests.Commands.Alliances;
using Assembly_CSharp.Tests.Session;
using Assets.Model.Base;
using Assets.Model.Base.Gameplay.Alliances.Data;
using Assets.Model.Base.Gameplay.Common;
using Assets.Model.Base.Gameplay.Static;
using Assets.Model.Base.Gameplay.Static.Data;
using Assets.Model.Base.Gameplay.Troops;
using Assets.ViewModel.Base;
using Assets.ViewModel.Base.Common.Navigation;
using Assets.ViewModel.Base.Forms.Clans;
using Assets.ViewModel.Base.Forms.Clans.ClanBoard;
using Assets.Views.Base.Common;
using Xunit;

namespace Assembly_CSharp.Tests.Forms
{
    /// <summary>
    /// The clan board's global event details and troops review, on the wall of the alliance the user leads.
    /// </summary>
    public class ClanBoardFormsTests : FormJobs
    {
        [Fact]
        public void TheGlobalEventDetailsShowTheEventAndStepToTheNextOneByEventTime()
        {
            // The current settings are read inside Run and kept, so finally can put them back.
            var wallSettings = SignedInSession.Run(() => StaticData.Current.AllianceData.AllianceWallSettings);
            // Only the global events group gets settings, with a MessageLiveTime of 24.
            EditStatic(s => s.AllianceData.AllianceWallSettings = new Dictionary<WallMessageGroupId, StaticAllianceData.AllianceWallTypeSettings>
            {
                { WallMessageGroupId.GlobalEvents, new StaticAllianceData.AllianceWallTypeSettings { MessageLiveTime = 24 } }
            });
            try
            {
                using (new OwnAlliance())
                {
                    var me = ReadUser(u => u.Id);
                    // The event times are set relative to the server's time, so the remaining time
                    // can be checked in seconds.
                    var now = SignedInSession.Run(() => AppModel.ServerTime.UtcNow);
                    EditUser(u =>
                    {
                        // The messages are added out of id order: 42 is five hours away and 41 is
                        // two hours away. The form orders them by event time, so 41 comes first
                        // and 42 second.
                        u.Alliance.Wall.AddMessage(new AllianceWallMessage { Id = 42, CreatorId = me, GroupId = WallMessageGroupId.GlobalEvents, TypeId = WallMessageTypeId.GlobalEvent, Title = "Siege", Description = "Meet by the wonder", EventTime = now.AddHours(5) }, false);
                        u.Alliance.Wall.AddMessage(new AllianceWallMessage { Id = 41, CreatorId = me, GroupId = WallMessageGroupId.GlobalEvents, TypeId = WallMessageTypeId.GlobalEvent, Title = "Muster", Description = "Gather the troops", EventTime = now.AddHours(2) }, false);
                    });

                    var details = OpenForm<ClanBoardGlobalEventsDetailsFormContext>(FormType.ClanBoardGlobalEventDetailsForm, new GlobalEventsContextBase.State { MessageId = 41 });

                    Assert.Equal("Muster", details.Title.Value);
                    Assert.Equal("Gather the troops", details.Description.Value);
                    // The user created the message and leads the alliance, and the form allows
                    // changes.
                    Assert.True(details.CanModify.Value);
                    Assert.False(details.IsPrevButtonEnabled.Value);
                    Assert.True(details.IsNextButtonEnabled.Value);
                    // The event starts in 2 hours.
                    Assert.InRange(details.Time.Value, 7100, 7200);

                    // The next event opens as a second form on top, so the test waits for two
                    // forms with the top one fully opened.
                    SignedInSession.Run(() => details.OnNextClick());
                    SignedInSession.StepUntil(() => AppViewModel.Forms.FormsCount == 2 && AppViewModel.Forms.CurrentForm.VisualCondition == FormVisualCondition.Opened, "the next event to open");
                    // The new form's context is taken from the current view, cast to its BaseView
                    // type.
                    var next = SignedInSession.Run(() => ((BaseView<ClanBoardGlobalEventsDetailsFormContext>)AppViewModel.Forms.CurrentForm).Context);
                    // The values are read one frame after the form shows as opened.
                    SignedInSession.StepFrames(1);
                    Assert.Equal("Siege", next.Title.Value);
                    Assert.True(next.IsPrevButtonEnabled.Value);
                    Assert.False(next.IsNextButtonEnabled.Value);
                }
            }
            finally
            {
                // Restores the settings even when an assert inside the alliance block fails.
                EditStatic(s => s.AllianceData.AllianceWallSettings = wallSettings);
            }
        }

        [Fact]
        public void TheHelpTabShowsHowMuchOfAResourceRequestWasSent()
        {
            using (new OwnAlliance())
            {
                // A request by member 8911 for 1000 money, of which 300 have already been sent.
                EditUser(u => u.Alliance.Wall.AddMessage(new AllianceWallMessage
                {
                    Id = 61,
                    CreatorId = 8911,
                    GroupId = WallMessageGroupId.Resources,
                    TypeId = WallMessageTypeId.ResourceRequest,
                    RequestedResources = Resources.FromMoney(1000),
                    State = new WallMessageState { SentResources = Resources.FromMoney(300) }
                }, false));

                // The clan form opens straight on its help events tab.
                var clan = OpenForm<ClanContext>(FormType.ClanForm, new ClanContext.State { TabToOpen = ClanContext.Tab.HelpEvents });

                // Single requires exactly one resource request in the tab.
                var request = clan.HelpEvents.ResourceRequests.Single();
                // Both amounts are shown as text: 300 sent out of 1000 requested.
                Assert.Equal("300", request.AlreadySent.Value);
                Assert.Equal("1000", request.Requested.Value);
            }
        }

        [Fact]
        public void TheTroopsReviewListsTheSharedTroopsWithTheirTotalFirstForTheLeader()
        {
            using (new OwnAlliance())
            {
                var me = ReadUser(u => u.Id);
                // Two members share the same unit type: the user shares 25 and member 8911 shares
                // 10.
                EditUser(u => u.Alliance.Wall.AddMessage(new AllianceWallMessage
                {
                    Id = 51,
                    CreatorId = me,
                    GroupId = WallMessageGroupId.Troops,
                    TypeId = WallMessageTypeId.TroopsReview,
                    State = new WallMessageState
                    {
                        SharedTroopsData = new List<TroopsSharingInfo>
                        {
                            new TroopsSharingInfo { UserId = me, Troops = new Troops { CountByType = { { (int)TroopsTypeId.InfantryUnit1, 25 } } } },
                            new TroopsSharingInfo { UserId = 8911, Troops = new Troops { CountByType = { { (int)TroopsTypeId.InfantryUnit1, 10 } } } }
                        }
                    }
                }, false));

                var review = OpenForm<TroopsReviewContext>(FormType.TroopsReviewForm, new GlobalEventsContextBase.State { MessageId = 51 });

                // The user leads the alliance, so the form shows the leadership's view.
                Assert.True(review.IsAllianceLeadershipMember.Value);
                // The first row is the total, 25 + 10 = 35, followed by one row per member.
                Assert.Equal(new[] { "35", "25", "10" }, review.UnitsList.Select(i => i.TroopsAmount.Value));
                // Only the user's row is marked as the user's; the total's row and 8911's row are
                // not.
                Assert.Equal(new[] { false, true, false }, review.UnitsList.Select(i => i.IsMe.Value));
            }
        }
    }
}
