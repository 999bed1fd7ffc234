/*
 * Row item for the building bank table, showing one level's money and silver storage limits cast
 * to int; with null level info both properties stay at their defaults.
 */
using Assets.Model.Base.Gameplay.Common.SceneObjectTypes.Info;
using Assets.ViewModel.Base.Common.Contextes.Core;

namespace Assets.ViewModel.Base.Popups.BuildingBonusPopups
{
	public class BuildingBankBonusPopupItemContext : BaseBonusPopupItemContext
	{
		public readonly IntProperty CreditsCapacityBonus = new IntProperty();

		public readonly IntProperty BerilliumCapacityBonus = new IntProperty();

		public BuildingBankBonusPopupItemContext(int level, bool needHighlight, BuildingLevelInfo levelInfo)
			: base(level, needHighlight)
		{
			if (levelInfo == null)
				return;
			CreditsCapacityBonus.Set((int)levelInfo.StorageLimit.Money);
			BerilliumCapacityBonus.Set((int)levelInfo.StorageLimit.Silver);
		}
	}
}
