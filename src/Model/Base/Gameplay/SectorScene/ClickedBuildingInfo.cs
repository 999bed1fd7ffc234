/*
 * Carries one building click through JSON: the click id, building id and collected resources. The
 * scene object itself is excluded from JSON.
 */
using Assets.Model.Base.Gameplay.Common.SceneObjects;
using Assets.Model.Base.Gameplay.Common;
using Json;

namespace Assets.Model.Base.Gameplay.SectorScene
{
	public class ClickedBuildingInfo
	{
		[Json.JsonAttribute("c")]
		public long? ClickId;

		[Json.JsonAttribute("i")]
		public long BuildingId;

		[Json.JsonAttribute("r")]
		public Resources CollectedResources;

		[JsonSkip]
		public SceneObject Building;
	}
}
