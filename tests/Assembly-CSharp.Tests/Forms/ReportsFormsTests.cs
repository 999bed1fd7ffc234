/*
 * Tests the advisers' report tabs, the embassy link of a diplomacy report, the battle report form,
 * a battle report that opens by itself, and the ratings form. Each report test adds one message
 * with a fixed id straight to the user's raw message list. It then opens the form on the matching
 * tab or message id, checks the report contexts, and removes the message in a finally block. The
 * ratings test queues a Rating.GetTop answer and steps the session until the top list has loaded.
 */
using System;
using System.Linq;
using Assembly_CSharp.Tests.Session;
using Assets.Model.Base.Gameplay.Common;
using Assets.Model.Base.Gameplay.Messages.Data;
using Assets.Model.Base.Gameplay.Technologies;
using Assets.Model.Base.Gameplay.Troops;
using Assets.Model.Base;
using Assets.ViewModel.Base;
using Assets.ViewModel.Base.Forms.Advisers;
using Assets.ViewModel.Base.Forms.Advisers.AdvisersReportsItems;
using Assets.ViewModel.Base.Forms.Embassy;
using Assets.ViewModel.Base.Forms.Rating;
using Assets.ViewModel.Base.Forms.TechInfo;
using Xunit;

namespace Assembly_CSharp.Tests.Forms
{
    public class ReportsFormsTests : FormJobs
    {
        [Fact]
        public void TheAdvisersTradeTabListsTheTradeReportsAndReadAllMarksThemRead()
        {
            // A resources message carrying money from user 901 must become a trade report of the
            // money kind.
            EditUser(u => u.RawGameData.MessageData.Messages.Add(new Message
            {
                Header = new MessageHeader { Id = 7101, Revision = 1 },
                Body = new MessageBody { TypeId = MessageTypeId.ResourcesArrived, Time = DateTime.UtcNow, UserIdFrom = 901, Resources = Resources.FromMoney(40) }
            }));
            try
            {
                var advisers = OpenForm<AdvisersContext>(FormType.AdvisersForm, new AdvisersContext.State { Tab = AdvisersContext.Tabs.TradeReports });

                var report = advisers.TradeReports.Reports.Single();
                Assert.Equal(7101, report.MessageId.Value);
                Assert.Equal((int)TradeReportItemContext.Type.Money, report.ReportType.Value);
                // The trade message must not also show up in the military tab.
                Assert.Empty(advisers.MilitaryReports.Reports);

                // Read All is run inside the session, and afterwards the stored message header
                // must read as read.
                SignedInSession.Run(() => advisers.OnReadAllClick());
                Assert.True(ReadUser(u => u.Messages.Messages.Single(m => m.Header.Id == 7101).Header.IsRead));
            }
            finally
            {
                // Removing the message by its id undoes the insert whether or not the assertions
                // passed.
                EditUser(u => u.RawGameData.MessageData.Messages.RemoveAll(m => m.Header.Id == 7101));
            }
        }

        [Fact]
        public void TheAdvisersMilitaryTabListsATextMessageThatHasNoText()
        {
            // The military text message is given no text, and its report must show an empty
            // string.
            EditUser(u => u.RawGameData.MessageData.Messages.Add(new Message
            {
                Header = new MessageHeader { Id = 7103, Revision = 1 },
                Body = new MessageBody { TypeId = MessageTypeId.MilitaryTextMessage, Time = DateTime.UtcNow }
            }));
            try
            {
                var advisers = OpenForm<AdvisersContext>(FormType.AdvisersForm, new AdvisersContext.State { Tab = AdvisersContext.Tabs.MilitaryReports });

                var report = advisers.MilitaryReports.Reports.Single();
                Assert.Equal(7103, report.MessageId.Value);
                Assert.Equal(string.Empty, report.Message.Value);
            }
            finally
            {
                EditUser(u => u.RawGameData.MessageData.Messages.RemoveAll(m => m.Header.Id == 7103));
            }
        }

        [Fact]
        public void ADrawingPartFromAnotherUserOpensItsTechnologyFromTheScientificTab()
        {
            // A drawing part message from user 901 for type 1150, part 1, must give exactly one
            // report on the scientific tab.
            EditUser(u => u.RawGameData.MessageData.Messages.Add(new Message
            {
                Header = new MessageHeader { Id = 7104, Revision = 1 },
                Body = new MessageBody { TypeId = MessageTypeId.DrawingPartArrived, Time = DateTime.UtcNow, UserIdFrom = 901, UserIdTo = AppModel.UserId, DrawingPart = new DrawingPart { TypeId = 1150, Part = 1 } }
            }));
            try
            {
                var advisers = OpenForm<AdvisersContext>(FormType.AdvisersForm, new AdvisersContext.State { Tab = AdvisersContext.Tabs.ScientificReports });
                var report = advisers.ScientificReports.Reports.Single();

                // ShowDetails on that report must open the technology info form with the title the
                // assertion expects.
                var info = OpenFormBy<TechInfoContext>(FormType.TechnologyInfoForm, report.ShowDetails);
                Assert.Equal("Tactics", info.TitleText.Value);
            }
            finally
            {
                EditUser(u => u.RawGameData.MessageData.Messages.RemoveAll(m => m.Header.Id == 7104));
            }
        }

        [Fact]
        public void AnEmbassyReportOpensTheEmbassyAndNotTheClanForm()
        {
            // A clan accepted message is listed on the diplomacy tab, and its details open the
            // embassy form.
            EditUser(u => u.RawGameData.MessageData.Messages.Add(new Message
            {
                Header = new MessageHeader { Id = 7105, Revision = 1 },
                Body = new MessageBody { TypeId = MessageTypeId.ClanAccepted, Time = DateTime.UtcNow, UserIdFrom = 901, UserIdTo = AppModel.UserId }
            }));
            try
            {
                var advisers = OpenForm<AdvisersContext>(FormType.AdvisersForm, new AdvisersContext.State { Tab = AdvisersContext.Tabs.DiplomacyReports });
                var report = advisers.DiplomacyReports.Reports.Single();

                OpenFormBy<EmbassyContext>(FormType.EmbassyForm, report.ShowDetails);
                // Three more frames pass before the check, so any later switch to another form
                // would already show in CurrentForm. The embassy must still be the current form.
                SignedInSession.StepFrames(3);
                Assert.Equal(FormType.EmbassyForm, AppViewModel.Forms.CurrentForm.Type);
            }
            finally
            {
                EditUser(u => u.RawGameData.MessageData.Messages.RemoveAll(m => m.Header.Id == 7105));
            }
        }

        [Fact]
        public void TheBattleReportShowsTheUsersVictoryWithItsExperienceAndLoot()
        {
            // The user attacked 901 with a robbery and won, with 15 experience and 30 money taken.
            // The form must show a victory, experience 15 and resources present.
            EditUser(u => u.RawGameData.MessageData.Messages.Add(new Message
            {
                Header = new MessageHeader { Id = 7102, Revision = 1 },
                Body = new MessageBody
                {
                    TypeId = MessageTypeId.BattleResult,
                    Time = DateTime.UtcNow,
                    UserIdFrom = 901,
                    BattleResult = new BattleResult { Time = DateTime.UtcNow, AttackerUserId = AppModel.UserId, DefenderUserId = 901, SectorUserId = 901, AttackerWon = true, AttackerTroopsOrder = TroopsOrderId.Robbery, Experience = 15, RobberyResult = new RobberyResult { Resources = Resources.FromMoney(30) } }
                }
            }));
            try
            {
                var report = OpenForm<BattleResultContext>(FormType.BattleResultReportForm, new BattleResultContext.State { MessageId = 7102 });

                Assert.True(report.IsVictory.Value);
                Assert.Equal(15, report.Experience.Value);
                Assert.True(report.HasResources.Value);
            }
            finally
            {
                EditUser(u => u.RawGameData.MessageData.Messages.RemoveAll(m => m.Header.Id == 7102));
            }
        }

        [Fact]
        public void ANewBattleReportOpensByItself()
        {
            // The id is declared outside the try so the finally block can remove the added message
            // even when the form never opens.
            long id = 0;
            // The UI scene's context, which its view (UISceneView) enables, watches the new
            // messages through its AutoReportOpening.
            try
            {
                var report = OpenFormBy<BattleResultContext>(FormType.BattleResultReportForm, () =>
                {
                    using (var u = AppModel.EditUser())
                    {
                        // The id is read from NextMesssageId before AddMessage runs. The header is
                        // empty, and the assertion expects the new message to be given this id.
                        id = u.RawGameData.MessageData.NextMesssageId;
                        // User 901 robs the user's own sector, which gives a new battle report
                        // that no form has opened.
                        u.Messages.AddMessage(new Message
                        {
                            Header = new MessageHeader(),
                            Body = new MessageBody { TypeId = MessageTypeId.BattleResult, Time = DateTime.UtcNow, UserIdFrom = 901, BattleResult = new BattleResult { Time = DateTime.UtcNow, AttackerUserId = 901, DefenderUserId = AppModel.UserId, SectorUserId = AppModel.UserId, AttackerTroopsOrder = TroopsOrderId.Robbery } }
                        });
                    }
                });

                // The report that opened by itself must be the one for the message just added.
                Assert.Equal(id, report.CurrentState.MessageId);
            }
            finally
            {
                EditUser(u => u.RawGameData.MessageData.Messages.RemoveAll(m => m.Header.Id == id));
            }
        }

        [Fact]
        public void TheRatingsFormListsTheServersTopByPointsWithTheirPlaces()
        {
            // The queued answer lists 902 with 3 points before 901 with 50. The form must order
            // them 50 then 3, with places 1 and 2, and name First in first place.
            SignedInSession.SetNextAnswer("Rating.GetTop", "{\"t\":[{\"u\":902,\"p\":3},{\"u\":901,\"p\":50}],\"u\":[{\"i\":901,\"n\":\"First\"},{\"i\":902,\"n\":\"Second\"}]}");
            var ratings = OpenForm<RatingsContext>(FormType.RatingsForm, new RatingsContext.State());
            // The top list loads after the request, so the session steps until both entries are
            // shown.
            SignedInSession.StepUntil(() => ratings.CommonRatingTab.RatingItemsTop.Count() == 2, "the top to load");

            var top = ratings.CommonRatingTab.RatingItemsTop.ToList();
            Assert.Equal(new[] { "50", "3" }, top.Select(i => i.Points.Value));
            Assert.Equal(new[] { 1, 2 }, top.Select(i => i.PlaceInt.Value));
            Assert.Equal("First", top[0].UserNote.UserName.Value);
            Assert.False(ratings.CommonRatingTab.NoRatingsMessage.Value);
        }
    }
}
