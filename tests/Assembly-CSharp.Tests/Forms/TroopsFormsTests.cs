using System;
using System.Collections.Generic;
using System.Linq;
using Assembly_CSharp.Tests.Session;
using Assets.Model.Base;
using Assets.Model.Base.Gameplay.Common.SceneObjectTypes.Info;
using Assets.Model.Base.Gameplay.Static;
using Assets.Model.Base.Gameplay.Troops;
using Assets.Model.Base.Gameplay.Units.Payloads;
using Assets.ViewModel.Base;
using Assets.ViewModel.Base.Forms.CommandCenter.MovingUnits;
using Assets.ViewModel.Base.Forms.SendTroops;
using Assets.Views.Base.Forms;
using Xunit;

namespace Assembly_CSharp.Tests.Forms
{
    public class TroopsFormsTests : FormJobs
    {
        public TroopsFormsTests()
        {
            // The troop forms list only the groups OwnArmy, Robots, OwnEquipment, Gear and
            // AbandonedArmy, while the stand-in's only troop, the trooper, is of the unit shop's
            // group Human: the trooper is put in the own army group for these forms.
            EditStatic(data => StaticData.GetObjectType((int)TroopsTypeId.InfantryUnit1).TroopsInfo.GroupId = TroopsGroupId.OwnArmy);
            EditUser(user => user.Troops.Get().CountByType[(int)TroopsTypeId.InfantryUnit1] = 25);
        }

        [Fact]
        public void TheSendTroopsFormListsTheUsersTroopsAndSendsThePicked()
        {
            var send = OpenFormBy<SendTroopsContext>(FormType.SendTroopsForm, SendTroopsForm.ToBunker);

            var cell = send.TroopsInfo.SectorTroops.TroopsGroups.Single().AttackTroopCells.Single();
            Assert.Equal((int)TroopsTypeId.InfantryUnit1, cell.Type.Value);
            Assert.Equal(25, cell.TotalCount.Value);
            Assert.Equal(0, send.AttackFilter.Value);

            var before = SignedInSession.LastCall("SendUnit");
            SignedInSession.Run(() =>
            {
                send.OnAttackCheck();
                send.OnSendTroopsClick();
            });
            SignedInSession.StepUntil(() => SignedInSession.LastCall("SendUnit") != before, "the troops to be sent");

            Assert.Contains("\"ti\":{\"o\":" + (int)TroopsOrderId.Bunker + ",\"t\":{\"t\":{\"1\":25}}", SignedInSession.LastCall("SendUnit").Body);
        }

        [Fact]
        public void TheMovingTroopsFormShowsTheUnitsTroopsOnTheWay()
        {
            long unitId = 0;
            EditUser(user =>
            {
                var unit = user.Units.CreateUnit(user.Id, -5);
                unit.TroopsPayload = new TroopsPayload { Order = TroopsOrderId.Robbery, Troops = new Troops { CountByType = new Dictionary<int, long> { { (int)TroopsTypeId.InfantryUnit1, 10 } } } };
                unit.MoveForward(AppModel.ServerTime.UtcNow, TimeSpan.FromHours(1));
                user.Units.Add(unit);
                unitId = unit.UnitId;
            });

            var moving = OpenForm<MovingTroopsContext>(FormType.MovingTroopsForm, new MovingTroopsContext.State
            {
                OwnerId = SignedInSession.Run(() => AppModel.UserId),
                TargetId = -5,
                UnitId = unitId,
                OrderId = TroopsOrderId.Robbery,
            });

            var cell = moving.Troops.TroopsGroups.Single().AttackTroopCells.Single();
            Assert.Equal(10, cell.TotalCount.Value);
            Assert.InRange(moving.MoveProgress.LeftSeconds.Value, 3500, 3600);
        }
    }
}
