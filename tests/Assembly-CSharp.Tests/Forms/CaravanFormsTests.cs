/*
 * Tests the send-resources and send-drawings forms as a clan board request opens them, reading
 * what each form puts in its SendUnit call. FreeCaravansAndTarget edits the shared static data and
 * user so that three caravans are free and the target is a friend with a map place. Every edit is
 * paired with an undo pushed onto _putBack. Dispose runs those undos newest first, after the base
 * dispose, so a later undo of a field never overwrites an earlier one. Each test then opens its
 * form and checks its bound values. It answers the next SendUnit with "null" and parses the body
 * of the request that was sent.
 */
using System;
using System.Collections.Generic;
using Assembly_CSharp.Tests.Session;
using Assets.Model.Base;
using Assets.Model.Base.Gameplay.Common;
using Assets.Model.Base.Gameplay.Common.SceneObjectTypes;
using Assets.Model.Base.Gameplay.Static.Data;
using Assets.Model.Base.Gameplay.Technologies;
using Assets.Model.Base.Gameplay.Trading;
using Assets.Model.Base.Gameplay.Units.Payloads;
using Assets.Model.Base.Gameplay.Map;
using Assets.Model.Base.Gameplay.Users.Notes;
using Assets.ViewModel.Base;
using Assets.ViewModel.Base.Forms.TradeGateway;
using Json;
using Newtonsoft.Json.Linq;
using Xunit;
using static Assembly_CSharp.Tests.Forms.FormSteps;

namespace Assembly_CSharp.Tests.Forms
{
    /// <summary>
    /// Sending resources and drawings by caravan to another user, as the clan board's requests
    /// open the forms.
    /// </summary>
    public class CaravanFormsTests : FormJobs
    {
        /// <summary>
        /// What a test changed in the shared user and static data, put back after it.
        /// </summary>
        private readonly List<Action> _putBack = new List<Action>();

        /// <summary>
        /// Three free caravans of five hundred, ten of a thousand at most, moving at their own
        /// speed between a minute and a day; the user's and the target's sectors on the map, and
        /// the target among the user's friends.
        /// </summary>
        private long FreeCaravansAndTarget(string device)
        {
            // The target is the account the accounts server holds for the given device; each test
            // passes its own device string.
            var target = SignedInSession.Servers.Accounts.ForDevice(device).Id;
            EditStatic(s =>
            {
                // The old values are kept in one double array, so the two int fields are cast back
                // when they are restored.
                var was = new[] { s.ConstructionData.MaxCaravanCapacity, s.ConstructionData.MaxCaravanQuantity, s.TroopsMovementAccelerationCoef, s.TroopsMovementMinTimeMinutes, s.TroopsMovementMaxTimeMinutes };
                // The undo is registered before the values change, within the same edit.
                _putBack.Add(() => EditStatic(b =>
                {
                    b.ConstructionData.MaxCaravanCapacity = (int)was[0];
                    b.ConstructionData.MaxCaravanQuantity = (int)was[1];
                    b.TroopsMovementAccelerationCoef = was[2];
                    b.TroopsMovementMinTimeMinutes = was[3];
                    b.TroopsMovementMaxTimeMinutes = was[4];
                }));
                // A capacity of 1000 and at most ten caravans; moves take from 1 to 1440 minutes,
                // which is a day, with an acceleration of 1.
                s.ConstructionData.MaxCaravanCapacity = 1000;
                s.ConstructionData.MaxCaravanQuantity = 10;
                s.TroopsMovementAccelerationCoef = 1;
                s.TroopsMovementMinTimeMinutes = 1;
                s.TroopsMovementMaxTimeMinutes = 1440;
            });
            EditUser(u =>
            {
                var data = u.RawGameData;
                // FriendUserIds is captured as the list reference, so the undo puts back the old
                // list object rather than editing the new one.
                var was = new { data.MapPos, data.KnownUsersData.FriendUserIds, data.ConstructionData.CaravanCapacity, data.ConstructionData.CaravanSpeed, data.ConstructionData.CaravanQuantity };
                _putBack.Add(() => EditUser(b =>
                {
                    b.RawGameData.MapPos = was.MapPos;
                    b.RawGameData.KnownUsersData.FriendUserIds = was.FriendUserIds;
                    b.RawGameData.ConstructionData.CaravanCapacity = was.CaravanCapacity;
                    b.RawGameData.ConstructionData.CaravanSpeed = was.CaravanSpeed;
                    b.RawGameData.ConstructionData.CaravanQuantity = was.CaravanQuantity;
                }));
                data.MapPos = new MapPos(10, 10);
                // The friend list is replaced by a fresh list that holds only the target.
                data.KnownUsersData.FriendUserIds = new List<long> { target };
                data.ConstructionData.CaravanCapacity = 500;
                data.ConstructionData.CaravanSpeed = 0.1;
                data.ConstructionData.CaravanQuantity = 3;
                // Tops the quantity up by the shortfall from three free caravans, as
                // GetFreeCaravansCount counts them: if it reports 2, the quantity becomes 4.
                data.ConstructionData.CaravanQuantity += 3 - u.Units.GetFreeCaravansCount(u);
            });
            // Gives the target's note a place at (12, 14), an offset of 2 by 4 from the user's
            // (10, 10).
            SignedInSession.Run(() => AppModel.UserNotes.Update(new UserNote { Id = target, SegmentId = 0, MapPos = new MapPos(12, 14) }));
            return target;
        }

        /// <summary>
        /// base.Dispose runs inside try, so the shared data is put back even when it throws.
        /// </summary>
        public override void Dispose()
        {
            try
            {
                base.Dispose();
            }
            finally
            {
                // The loop runs backwards, so undos run newest first.
                for (var i = _putBack.Count - 1; i >= 0; i--)
                {
                    _putBack[i]();
                }
            }
        }

        [Fact]
        public void SendingResourcesIsLimitedByTheFreeCaravansAndSendsTheChosenUranium()
        {
            var target = FreeCaravansAndTarget("send-resources-target-forms3");
            // Adds 2000 minus the current uranium in the third slot of Resources, so the user
            // holds exactly 2000: with 350 held, 1650 is added.
            EditUser(u => u.Resources.Add(new Resources(0, 0, 2000 - u.Resources.Raw.Uranium, 0, 0, 0, 0)));

            // RequestId 31 is what the test later expects to find in the sent body.
            var send = OpenForm<SendResourcesFormContext>(FormType.SendResourcesForm, new SendResourcesFormContext.State { RequestId = 31, TargetUserId = target });
            // FormSteps' Click runs OnUraniumClick inside the session to choose uranium.
            SignedInSession.Run(Click(send, "OnUraniumClick"));

            Assert.True(send.CanGoBack.Value);
            // Only the start of the formatted text is compared, and it carries the three free
            // caravans.
            Assert.StartsWith("[82BDF9]3[-]", send.CaravansAvailable.Value);
            // The maximum is three caravans of 500, 3 × 500 = 1500, which is below the 2000
            // uranium held.
            Assert.Equal(1500, send.MaxQuantity.Value);
            SignedInSession.Run(() => send.InputSelector.Set(1100));
            // 1100 at 500 per caravan needs three caravans, since two carry only 1000.
            Assert.Equal(3, send.CaravansRequired.Value);
            Assert.True(send.SendingIsAvailable.Value);
            // The delivery time fills in only after later steps, so it is polled rather than read
            // at once.
            SignedInSession.StepUntil(() => !string.IsNullOrEmpty(send.DeliveryTime.Value), "the delivery time");

            // The server keeps no unit of the call (a blank one would leave the HUD's action panel
            // a moving unit with no payload): only the call is read.
            SignedInSession.SetNextAnswer("SendUnit", "null");
            // SelectToken("$..di") finds the first "di" anywhere in the body; its Parent is the
            // property and Parent.Parent is the object holding it, which the following asserts
            // read.
            var sent = (JObject)JObject.Parse(Sent("SendUnit", send.SendResources).Body).SelectToken("$..di").Parent.Parent;
            Assert.Equal(target, (long)sent["t"]);
            Assert.Equal(31, (long)sent[".r"]);
            // The amount sent is the 1100 set in the input selector.
            Assert.Equal(1100, (double)sent["di"]["r"]["u"]);
        }

        [Fact]
        public void SendingADrawingPreselectsTheRequestedPartAndSendsIt()
        {
            var target = FreeCaravansAndTarget("send-drawings-target-forms3");
            // A tradable drawing of three parts for a technology, of which the user holds the
            // second part, and two drawing caravans a day.
            EditStatic(s =>
            {
                // The two types are added only when 7401 is missing, so a second run against the
                // same static data doesn't add them twice.
                if (!s.SceneObjectTypes.Exists(t => t.Id == 7401))
                {
                    s.SceneObjectTypes.Add("{\"i\":7401,\"n\":{\"c\":\"Radiolocation\"},\"gi\":{\"li\":{\"1\":{\"u\":\"tech_radio\"}}},\"ci\":{\"lc\":[{}]}}".FromJsonStr<SceneObjectType>(false));
                    s.SceneObjectTypes.Add("{\"i\":7501,\"n\":{\"c\":\"Radiolocation drawing\"},\"di\":{\"p\":3,\"b\":false}}".FromJsonStr<SceneObjectType>(false));
                }
                // KnownUsersData is replaced whole, and the undo restores the old object with its
                // own daily limit.
                var was = s.KnownUsersData;
                _putBack.Add(() => EditStatic(b => b.KnownUsersData = was));
                s.KnownUsersData = new StaticKnownUsersData { DrawingCaravansTotalDailyLimit = 2 };
            });
            EditUser(u =>
            {
                // Besides the count, the undo removes every drawing part of type 7501 that the
                // user holds.
                var was = u.RawGameData.WorldData.DrawingCaravansSentToday;
                _putBack.Add(() => EditUser(b =>
                {
                    b.RawGameData.WorldData.DrawingCaravansSentToday = was;
                    b.RawGameData.DrawingArchive.Drawings.RemoveAll(d => d.TypeId == 7501);
                }));
                // Zero sent today leaves the user under the daily limit of 2.
                u.RawGameData.WorldData.DrawingCaravansSentToday = 0;
                // Part 1 here is the part that the state's PartNumber 2 asks for: the form selects
                // Drawings[1] and sends part 1.
                u.Drawings.AddDrawingPart(new DrawingPart { TypeId = 7501, Part = 1 });
            });

            var send = OpenForm<SendDrawingsFormContext>(FormType.SendDrawingsForm, new SendDrawingsFormContext.State { RequestId = 41, TargetUserId = target, RequiredTechId = 7401, PartNumber = 2 });

            Assert.True(send.CanGoBack.Value);
            // The three entries are the drawing's three parts, and only the held one can be
            // selected.
            Assert.Equal(3, send.Drawings.Count);
            Assert.True(send.Drawings[1].IsSelected.Value);
            Assert.False(send.Drawings[0].IsSelectable.Value);
            Assert.Equal(1, send.CaravansRequired.Value);
            Assert.True(send.SendingIsAvailable.Value);
            SignedInSession.StepUntil(() => !string.IsNullOrEmpty(send.DeliveryTime.Value), "the delivery time");

            SignedInSession.SetNextAnswer("SendUnit", "null");
            // The sent body carries drawing type 7501 and part 1, with request 41 and the target.
            var sent = (JObject)JObject.Parse(Sent("SendUnit", send.SendDrawing).Body).SelectToken("$..di").Parent.Parent;
            Assert.Equal(target, (long)sent["t"]);
            Assert.Equal(41, (long)sent[".r"]);
            Assert.Equal(7501, (int)sent["di"]["d"]["t"]);
            Assert.Equal(1, (int)sent["di"]["d"]["p"]);
        }

        [Fact]
        public void SendingADrawingIsNoLongerBlockedOnceTheCaravansOfAnOfferAreFreeAgain()
        {
            var target = FreeCaravansAndTarget("send-drawings-caravans-target-forms3");
            // The user's own offer holds the three caravans while the form opens.
            EditUser(u => u.Trading.AddOffer(new TradingOffer { Id = 9301, UserId = u.Id, OfferInfo = new TradingPayload { NumberOfCaravans = 3 }, SearchInfo = new TradingPayload() }));
            // The undo is registered so that the offer is removed even if the test fails before
            // its own removal.
            _putBack.Add(() => EditUser(u => u.Trading.RemoveOffer(9301)));
            var send = OpenForm<SendDrawingsFormContext>(FormType.SendDrawingsForm, new SendDrawingsFormContext.State { TargetUserId = target });
            Assert.True(send.NotEnoughCaravans.Value);

            // The offer is taken back, and the user picks the technology again.
            EditUser(u => u.Trading.RemoveOffer(9301));
            // Selecting the first technology again makes the form read the caravans once more; the
            // flag is checked only after this.
            SignedInSession.Run(() => send.TechnologySelector.OnSelectItem(0));
            Assert.False(send.NotEnoughCaravans.Value);
        }
    }
}
