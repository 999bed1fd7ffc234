/*
 * Groups a building scene object with its hourly mining and its storage limit as resources. All
 * three fields are readonly and set once by the constructor.
 */
using Assets.Model.Base.Gameplay.Common;
using Assets.Model.Base.Gameplay.Common.SceneObjects;

namespace Assets.Model.Base.Gameplay.Normalization
{
	public class LocalStorageBuilding
	{
		public readonly SceneObject Building;
		public readonly Resources MiningPerHour;
		public readonly Resources Limit;

		public LocalStorageBuilding(
			SceneObject building,
			Resources miningPerHour,
			Resources limit)
		{
			Building = building;
			MiningPerHour = miningPerHour;
			Limit = limit;
		}
	}
}
