/*
 * Row item for the bunker table: for one level it shows which troop categories auto-hide, which
 * resources are protected and a defence bonus line. Each category flag covers two group ids, and
 * null level info leaves every property at its default.
 */
using System.Collections.Generic;
using Assets.Model.Base.Common.Localization;
using Assets.Model.Base.Gameplay.Common.SceneObjectTypes.Info;
using Assets.ViewModel.Base.Common.Contextes.Core;
using Assets.ViewModel.Base.Controls;

namespace Assets.ViewModel.Base.Popups.BuildingBonusPopups
{
	public class BunkerBonusPopupItemContext : BaseBonusPopupItemContext
	{
		public readonly ResourcesContext ResourcesBonus = new ResourcesContext();

		public readonly BoolProperty HasInfantryAutohideBonus = new BoolProperty();

		public readonly BoolProperty HasArmoredAutohideBonus = new BoolProperty();

		public readonly BoolProperty HasArtilleryAutohideBonus = new BoolProperty();

		public readonly BoolProperty HasAirAutohideBonus = new BoolProperty();

		public readonly StringProperty AutoHideBonusTitle = new StringProperty();

		public readonly StringProperty ThirdBonus = new StringProperty();

		public BunkerBonusPopupItemContext(int level, bool needHighlight, BuildingLevelInfo levelInfo)
			: base(level, needHighlight)
		{
			if (levelInfo == null)
				return;
			List<TroopsGroupId> troopsAutoHideGroups = levelInfo.TroopsAutoHideGroups;
			// A null list means no auto-hide bonus at this level, so the title is cleared and all
			// four flags keep their defaults.
			if (troopsAutoHideGroups != null)
			{
				AutoHideBonusTitle.Set(Localizer.Instance.Localize("forms_bunker_AdditionalBonus_autohide"));
				// A category counts when either of its two group ids is present; for example, a
				// list holding only Infantry2 still sets the infantry flag.
				HasInfantryAutohideBonus.Set(troopsAutoHideGroups.Contains(TroopsGroupId.Infantry) || troopsAutoHideGroups.Contains(TroopsGroupId.Infantry2));
				HasArmoredAutohideBonus.Set(troopsAutoHideGroups.Contains(TroopsGroupId.Armoured) || troopsAutoHideGroups.Contains(TroopsGroupId.Armoured2));
				HasArtilleryAutohideBonus.Set(troopsAutoHideGroups.Contains(TroopsGroupId.Artillery) || troopsAutoHideGroups.Contains(TroopsGroupId.Artillery2));
				HasAirAutohideBonus.Set(troopsAutoHideGroups.Contains(TroopsGroupId.Aerospace) || troopsAutoHideGroups.Contains(TroopsGroupId.Aerospace2));
			}
			else
			{
				AutoHideBonusTitle.Set(string.Empty);
			}
			ResourcesBonus.Set(levelInfo.ProtectedResources, string.Empty, null, null);
			// With DefenceBonusPoints of 5 this becomes the localized label followed by " +5";
			// with no value the line is empty.
			ThirdBonus.Set(levelInfo.DefenceBonusPoints.HasValue ? string.Format("{0} +{1}", Localizer.Instance.Localize("forms-formSenate_sectorStatisticsControl_defence_bonus_inline"), levelInfo.DefenceBonusPoints.Value) : string.Empty);
		}
	}
}
