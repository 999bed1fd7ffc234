/*
 * Fills a warehouse's bonus row with its per-level storage limits for uranium, titanite and
 * biochips, in that order, from a null-checked BuildingLevelInfo; no other resource from
 * StorageLimit is shown.
 */
using Assets.Model.Base.Gameplay.Common.SceneObjectTypes.Info;
using Assets.ViewModel.Base.Common.Contextes.Core;

namespace Assets.ViewModel.Base.Popups.BuildingBonusPopups
{
	public class WarehouseBonusPopupItemContext : BaseBonusPopupItemContext
	{
		public readonly StringProperty FirstBonus = new StringProperty();
		public readonly StringProperty SecondBonus = new StringProperty();
		public readonly StringProperty ThirdBonus = new StringProperty();

		public WarehouseBonusPopupItemContext(int level, bool needHighlight, BuildingLevelInfo levelInfo) : base(level, needHighlight)
		{
			if (levelInfo == null)
				return;

			FirstBonus.Set(levelInfo.StorageLimit.Uranium);

			SecondBonus.Set(levelInfo.StorageLimit.Titanite);

			ThirdBonus.Set(levelInfo.StorageLimit.Biochips);
		}
	}
}
