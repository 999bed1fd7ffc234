/*
 * Row item for the extractor rig table, showing one level's uranium and titanite mining
 * acceleration as percent strings.
 */
using Assets.Model.Base.Gameplay.Common;
using Assets.Model.Base.Gameplay.Common.SceneObjectTypes.Info;
using Assets.ViewModel.Base.Common.Contextes.Core;

namespace Assets.ViewModel.Base.Popups.BuildingBonusPopups
{
	public class ExtractorRigBonusPopupItemContext : BaseBonusPopupItemContext
	{
		public readonly StringProperty FirstBonus = new StringProperty();

		public readonly StringProperty SecondBonus = new StringProperty();

		public ExtractorRigBonusPopupItemContext(int level, bool needHighlight, BuildingLevelInfo levelInfo)
			: base(level, needHighlight)
		{
			if (levelInfo == null)
				return;
			// Scales the acceleration by 100 before the percent sign is appended; null level info
			// leaves both strings at their defaults.
			Resources resources = Resources.Scale(levelInfo.MiningAcceleration, 100.0);
			FirstBonus.Set($"{resources.Uranium}%");
			SecondBonus.Set($"{resources.Titanite}%");
		}
	}
}
