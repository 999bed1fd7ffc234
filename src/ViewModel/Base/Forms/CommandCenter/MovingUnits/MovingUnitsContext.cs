/*
 * Keeps the command center's two lists of moving troop units, the current user's own and everyone
 * else's, and rebuilds both when a unit is added, removed or changes state. Each Refresh creates
 * fresh MovingUnitItemContext rows ordered by unit id and attaches LoadLocations to them;
 * LoadLocations fetches location notes and, on success, marks the context dirty so the rows can be
 * rebuilt with those notes present.
 */
using System.Collections.Generic;
using System.Linq;
using Assets.Model.Base.Gameplay;
using Assets.Model.Base.Gameplay.Map;
using Assets.Model.Base.Gameplay.Units;
using Assets.ViewModel.Base.Common.Contextes;
using Assets.ViewModel.Base.Common.Contextes.Core;
using Assets.Model.Base.Gameplay.Troops;
using Assets.Model.Base.Network.GameServer;

namespace Assets.ViewModel.Base.Forms.CommandCenter.MovingUnits
{
	public class MovingUnitsContext : RefreshableContext
	{
		public readonly Collection<MovingUnitItemContext> MyMovingUnitsList = new Collection<MovingUnitItemContext>();
		public readonly Collection<MovingUnitItemContext> OtherMovingUnitsList = new Collection<MovingUnitItemContext>();
		public readonly IntProperty MyListCount = new IntProperty();
		public readonly IntProperty OtherListCount = new IntProperty();
		public readonly BoolProperty IsLoading = new BoolProperty();
		public readonly Property<int> TabIndex = new Property<int>();

		protected override void Subscribe(UserReadContext user)
		{
			Subscriber.Enable<Unit>(user.Units.OnUnitAdded);
			Subscriber.Enable<Unit>(user.Units.OnUnitRemoved);
			Subscriber.Enable<Unit>(user.Units.OnUnitStateChanged);
		}

		protected override void Refresh(UserReadContext user)
		{
			var myMovingUnitsList = new List<MovingUnitItemContext>();
			var otherMovingUnitsList = new List<MovingUnitItemContext>();

			var movingUnits = user.Units.GetUnits(UnitFilterTypeId.Troops, UnitFilterStateId.Moving, UnitFilterOwnerId.Any, TroopsOrderId.All).OrderBy(unit => unit.UnitId);
			foreach (var unit in movingUnits)
			{
				// Units being cancelled, whether in a separate canceling state or flagged while
				// moving forward or back, are left out of both lists.
				if (unit.StateCanceling != null || (unit.StateMovingForward != null && unit.StateMovingForward.Canceling) || (unit.StateMovingBack != null && unit.StateMovingBack.Canceling))
				{
					continue;
				}

				var movingUnit = new MovingUnitItemContext();
				movingUnit.Set(user, unit);
				movingUnit.AddOLoadLocationsHandler(LoadLocations);

				// The split goes by owner only, so another user's unit aimed at the current user
				// lands in the other list.
				if (unit.OwnerUserId == user.Id)
				{

					myMovingUnitsList.Add(movingUnit);
				}
				else
				{
					otherMovingUnitsList.Add(movingUnit);
				}
			}
			MyMovingUnitsList.Set(myMovingUnitsList);
			OtherMovingUnitsList.Set(otherMovingUnitsList);
			MyListCount.Set(MyMovingUnitsList.Count);
			OtherListCount.Set(OtherMovingUnitsList.Count);
		}

		private void LoadLocations()
		{
			// IsLoading turns true when the command starts and back to false only on success.
			var cmd = new GetLocationsCmd()
				.IfStarting(cmd1 => IsLoading.Set(true))
				.IfOk(cmd2 =>
				{
					IsLoading.Set(false);
					MarkAsDirty();
				});
			cmd.Execute();
		}
	}
}
