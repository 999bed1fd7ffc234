/*
 * Builds the single bonus cell shown for one building level, choosing its content by building type
 * id. The constructor reads the level's BuildingLevelInfo once and writes two bindable properties:
 * ResourceType, an int resource id that stays -1 unless a case sets one, and Bonus, the formatted
 * text. Nothing is recalculated later, so each level needs its own context. A null levelInfo
 * leaves both properties at their defaults.
 */
using Assets.Model.Base.Common.Localization;
using Assets.Model.Base.Gameplay.Common;
using Assets.Model.Base.Gameplay.Common.SceneObjectTypes;
using Assets.Model.Base.Gameplay.Common.SceneObjectTypes.Info;
using Assets.Model.Base.Gameplay.Static;
using Assets.ViewModel.Base.Common.Contextes.Core;

namespace Assets.ViewModel.Base.Popups.BuildingBonusPopups
{
	public class OneColumnBonusPopupItemContext : BaseBonusPopupItemContext
	{
		/// <summary>
		/// -1 means no resource; only the bank, housing estate, silver mine and the three
		/// mining-acceleration cases replace it.
		/// </summary>
		public readonly IntProperty ResourceType = new IntProperty(-1);
		public readonly StringProperty Bonus = new StringProperty();

		public OneColumnBonusPopupItemContext(int level, bool needHighlight, int buildTypeId, BuildingLevelInfo levelInfo)
			: base(level, needHighlight)
		{
			if (levelInfo == null)
				return;

			switch (buildTypeId)
			{
				case BuildingTypeId.BuildingIdBank:
					ResourceType.Set((int)ResourceTypeId.Money);
					Bonus.Set(levelInfo.StorageLimit.Money);
					break;

				case BuildingTypeId.BuildingIdHousingEstate:
					ResourceType.Set((int)ResourceTypeId.Money);
					Bonus.Set(string.Format("{0} {1}", levelInfo.Resources.Money, Localizer.Instance.Localize("forms-formBuildingInfo_perHour")));
					break;

				case BuildingTypeId.BuildingIdSilverMine:
					ResourceType.Set((int)ResourceTypeId.Silver);
					Bonus.Set(string.Format("{0} {1}", levelInfo.Resources.Silver, Localizer.Instance.Localize("forms-formBuildingInfo_perHour")));
					break;

				case BuildingTypeId.BuildingIdResearchCenter:
					// Cases guarded by HasValue leave Bonus unset when the level has no such
					// value.
					if (levelInfo.ResearchAcceleration.HasValue)
						Bonus.Set(string.Format("+{0}%", levelInfo.ResearchAcceleration));
					break;

				case BuildingTypeId.BuildingIdIndustrialSyndicate:
					if (levelInfo.OccupiedLocationsLimit.HasValue)
						Bonus.Set(levelInfo.OccupiedLocationsLimit.Value);
					break;

				case BuildingTypeId.BuildingIdTradeGate:
					if (levelInfo.CaravanQuantity.HasValue)
						Bonus.Set(string.Format("{0} {1}", levelInfo.CaravanQuantity.Value, Localizer.Instance.Localize("model-data-scenes-types-info-buildingTypeInfo-items")));
					break;

				case BuildingTypeId.BuildingIdTransportService:
					// The bracketed figure is the base caravan speed scaled by the percent and
					// multiplied by 60. Dividing by a double keeps the fraction: base 0.5 with +20
					// gives 0.5 * 1.2 * 60 = 36, where integer division would have turned 120/100
					// into 1.
					if (levelInfo.CaravanSpeed.HasValue)
						Bonus.Set(string.Format("+{0}% ({1} {2})", levelInfo.CaravanSpeed, StaticData.Current.CaravanSpeed * ((100 + levelInfo.CaravanSpeed) / (double)100) * 60, Localizer.Instance.Localize("forms-formUnitDescription_kmh")));
					break;

				case BuildingTypeId.BuildingIdSenate:
					// The sign depends on the language: '+' when Localizer.IsRussian is true and
					// '-' otherwise, in front of the same number.
					if (levelInfo.BuildingAcceleration.HasValue)
						Bonus.Set(string.Format("{0}{1}%", Localizer.IsRussian ? "+" : "-", levelInfo.BuildingAcceleration.Value));
					break;

				case BuildingTypeId.BuildingIdChamberOfCommerce:
					// This uses the same scaling as the transport case but without the factor of
					// 60: base capacity 1000 with +10 shows 1100.
					if (levelInfo.CaravanCapacityPercent.HasValue)
						Bonus.Set(string.Format("+{0}% ({1})", levelInfo.CaravanCapacityPercent, StaticData.Current.CaravanCapacity * ((100 + levelInfo.CaravanCapacityPercent) / (double)100)));
					break;

				case BuildingTypeId.BuildingIdUraniumPreparationFactory:
				case BuildingTypeId.BuildingIdMetallurgicalComplex:
				case BuildingTypeId.BuildingIdFinancialCorporation:
					Bonus.Set(string.Format("{0}%", Resources.Scale(levelInfo.MiningAcceleration, 100).GetAny()));
					// The three mining buildings share one text. The icon is Money for the
					// financial corporation, Uranium for the uranium factory and Titanite for the
					// metallurgical complex.
					ResourceType.Set(buildTypeId == BuildingTypeId.BuildingIdFinancialCorporation ? (int)ResourceTypeId.Money : buildTypeId == BuildingTypeId.BuildingIdUraniumPreparationFactory ? (int)ResourceTypeId.Uranium : (int)ResourceTypeId.Titanite);
					break;

				case BuildingTypeId.BuildingIdDetectors:
					if (levelInfo.DefenceIntelligencePoints.HasValue)
						Bonus.Set(string.Format("+{0}", levelInfo.DefenceIntelligencePoints));
					break;

				case BuildingTypeId.BuildingIdGunTurrets:
				case BuildingTypeId.BuildingIdWallLevel1:
				case BuildingTypeId.BuildingIdWallLevel1Gate:
					if (levelInfo.DefenceBonusPoints.HasValue)
						Bonus.Set(string.Format("+{0}", levelInfo.DefenceBonusPoints));
					break;

				default:
					// Any other building shows only its first stat effect, or '???' when it has
					// none.
					if (levelInfo.StatEffects != null && levelInfo.StatEffects.Count > 0)
						Bonus.Set(string.Format("{0}%", levelInfo.StatEffects[0].ValueTextSigned));
					else
						Bonus.Set("???");
					break;
			}
		}
	}
}
