/*
 * Keeps the entry bound to the trading unit that arrives soonest, choosing it again on each data
 * refresh. It also listens to unit state and removal events.
 */
using System.Linq;
using Assets.Model.Base.Gameplay;
using Assets.Model.Base.Gameplay.Common.SceneObjectTypes;
using Assets.Model.Base.Gameplay.Map;
using Assets.Model.Base.Gameplay.Units;

namespace Assets.ViewModel.Base.Controls.MainScene.ActionPanel
{
	public sealed class ActionProgressCaravanUpdatableContext : ActionProgressCaravanContext
	{
		protected override void Subscribe(UserReadContext user)
		{
			Subscriber.Enable(user.Units.OnUnitStateChanged);
			Subscriber.Enable(user.Units.OnUnitRemoved);
		}

		protected override bool TryRefreshData(UserReadContext user)
		{
			// The reset comes first, so when no caravans are moving the finder holds no old unit
			// and false is returned.
			ObjectFinder.Reset();

			var movingTroops = user.Units.GetMovingUnitsSortedByArrivalTime(UnitFilterTypeId.Trading);

			if (movingTroops.Count > 0)
			{
				SetRef(movingTroops.First(), user);
				return true;
			}

			return false;
		}
	}
}
