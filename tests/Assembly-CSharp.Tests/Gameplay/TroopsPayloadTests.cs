/*
 * Checks the troop payload a unit carries: how it counts plain troops, hero squad and support, how
 * a clone keeps its own sets, how a merge into a unit folds troops together, and how a unit
 * survives a round trip through the server's JSON format. Each test builds payloads from small
 * troop sets and asserts on counts read by type id.
 */
using System;
using System.Collections.Generic;
using Assets.Model.Base.Gameplay.Troops;
using Assets.Model.Base.Gameplay.Units;
using Assets.Model.Base.Gameplay.Units.Payloads;
using Assets.Model.Base.Gameplay.Units.States;
using Json;
using Xunit;
using TroopsSet = Assets.Model.Base.Gameplay.Troops.Troops;

namespace Assembly_CSharp.Tests.Gameplay
{
	public class TroopsPayloadTests
	{
		static TroopsSet Make(int typeId, long count)
		{
			return new TroopsSet(typeId, count);
		}

		[Fact]
		public void CountsTroopsHeroSquadAndSupport()
		{
			var payload = new TroopsPayload
			{
				Order = TroopsOrderId.Reinforcement,
				Troops = Make(1, 10),
				HeroSquad = new HeroSquad { Troops = Make(2, 5) },
				SupportTroops = new List<SupportTroops> { new SupportTroops { OwnerUserId = 7, Troops = Make(3, 2) } }
			};

			// 10 troops of type 1, 5 in the hero squad and 2 support troops sum to 17.
			Assert.Equal(17, payload.TotalCount);
			Assert.False(payload.HeroSquadIsNullOrEmpty);
			Assert.True(payload.IsSupportedBy(7));
			Assert.False(payload.IsSupportedBy(8));
			Assert.Null(payload.GetSupportTroops(8));

			var empty = new TroopsPayload { Troops = new TroopsSet(), HeroSquad = new HeroSquad { Troops = new TroopsSet() } };
			Assert.True(empty.HeroSquadIsNullOrEmpty);
			Assert.True(empty.TroopsAndHeroSquadIsEmpty);
			Assert.False(empty.HasSupport);
		}

		[Fact]
		public void CloneKeepsItsOwnTroops()
		{
			var payload = new TroopsPayload { Troops = Make(1, 10), HeroSquad = new HeroSquad { Troops = Make(2, 1) } };

			var clone = payload.Clone();
			// Adding to the clone must leave the original at 10 and 1, so the clone holds troop
			// sets of its own.
			clone.Troops.AddTroops(1, 5);
			clone.HeroSquad.Troops.AddTroops(2, 1);

			Assert.Equal(10, payload.Troops.Get((TroopsTypeId)1));
			Assert.Equal(1, payload.HeroSquad.Troops.Get((TroopsTypeId)2));
			Assert.Equal(15, clone.Troops.Get((TroopsTypeId)1));
		}

		[Fact]
		public void MergeFoldsTheHeroSquadIntoTheTroops()
		{
			var unit = new Unit { TroopsPayload = new TroopsPayload { Order = TroopsOrderId.Bunker, Troops = Make(1, 10) } };

			// The incoming 5 of type 1 add to the unit's 10 for 15, its hero squad's 3 of type 2
			// land in the plain troops, and the unit's order stays Bunker.
			unit.MergeTroopsPayload(new TroopsPayload { Troops = Make(1, 5), HeroSquad = new HeroSquad { Troops = Make(2, 3) } });

			Assert.Equal(TroopsOrderId.Bunker, unit.TroopsPayload.Order);
			Assert.Null(unit.TroopsPayload.HeroSquad);
			Assert.Equal(15, unit.TroopsPayload.Troops.Get((TroopsTypeId)1));
			Assert.Equal(3, unit.TroopsPayload.Troops.Get((TroopsTypeId)2));
		}

		[Fact]
		public void MergeKeepsTheUnitsOwnHeroSquad()
		{
			var unit = new Unit { TroopsPayload = new TroopsPayload { Troops = Make(1, 10), HeroSquad = new HeroSquad { Troops = Make(2, 4) } } };

			// The unit's own hero squad of 4 type-2 troops is expected under Troops after a merge
			// that brings no hero squad.
			unit.MergeTroopsPayload(new TroopsPayload { Troops = Make(1, 5) });

			Assert.Equal(4, unit.TroopsPayload.Troops.Get((TroopsTypeId)2));
		}

		[Fact]
		public void UnitSurvivesTheServerFormatWithTheSameContentHash()
		{
			var departure = new DateTime(2020, 1, 2, 3, 4, 5, DateTimeKind.Utc);
			var unit = new Unit { UnitId = 5, OwnerUserId = 1, TargetUserId = 2 };
			// Arrival is departure plus ten minutes, which the copy must keep along with the
			// travel time.
			unit.MoveBack(departure, TimeSpan.FromMinutes(10));
			unit.SetPayload(new TroopsPayload
			{
				Order = TroopsOrderId.Robbery,
				Troops = Make(1, 10),
				HeroSquad = new HeroSquad { Troops = Make(2, 3) }
			});

			// Written and read back in the server format, the copy must hash like the original.
			var copy = unit.ToJsonStr(false).FromJsonStr<Unit>(false);

			Assert.Equal(departure + TimeSpan.FromMinutes(10), copy.StateMovingBack.ArrivalTime);
			Assert.Equal(TimeSpan.FromMinutes(10), copy.StateMovingBack.OriginalTravelTime);
			Assert.Equal(TroopsOrderId.Robbery, copy.TroopsPayload.Order);
			Assert.Equal(unit.CalcHash(), copy.CalcHash());

			// Canceling is part of the hash, so flipping it on the copy alone changes the hash.
			copy.StateMovingBack.Canceling = true;
			Assert.NotEqual(unit.CalcHash(), copy.CalcHash());
		}
	}
}
