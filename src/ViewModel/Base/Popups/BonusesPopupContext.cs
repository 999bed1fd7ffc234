/*
 * Fills a building's bonus-table popup from static level data and the player's own building of
 * that type. When the popup state is applied, Set looks up the static building type, builds the
 * title and calls FillPopupData. FillPopupData reads the player's current level of that building,
 * then uses the popup type to choose one bonus collection and a matching item factory. SetBonuses
 * turns each level of the type into one row item and marks the row that matches the current level.
 * For some building types a header description and a resource type are also set.
 */
using System;
using Assets.Model.Base;
using Assets.Model.Base.Common.Localization;
using Assets.Model.Base.Gameplay;
using Assets.Model.Base.Gameplay.Common;
using Assets.Model.Base.Gameplay.Common.SceneObjects;
using Assets.Model.Base.Gameplay.Common.SceneObjectTypes;
using Assets.Model.Base.Gameplay.Common.SceneObjectTypes.Info;
using Assets.Model.Base.Gameplay.Static;
using Assets.ViewModel.Base.Common.Contextes;
using Assets.ViewModel.Base.Common.Contextes.Core;
using Assets.ViewModel.Base.Popups.BuildingBonusPopups;

namespace Assets.ViewModel.Base.Popups
{
	/// <summary>
	/// Popup view model whose state names a building instance, its static type and the table layout
	/// to show.
	/// </summary>
	public class BonusesPopupContext : PopupContext<BonusesPopupContext.State>
	{
		/// <summary>
		/// Copied from the state in Set and read by the switch in FillPopupData.
		/// </summary>
		private PopupType _popupType;

		public readonly StringProperty BuildingName = new StringProperty();

		/// <summary>
		/// Header text above the first bonus column; set only for some popup and building type
		/// combinations, otherwise left as it was.
		/// </summary>
		public readonly StringProperty FirstBonusDescription = new StringProperty();

		/// <summary>
		/// Resource type stored as an int; it is -1 until a case sets it and stays unchanged for
		/// combinations that set none.
		/// </summary>
		public readonly IntProperty ResourceType = new IntProperty(-1);

		/// <summary>
		/// Each collection below backs one popup layout, and FillPopupData fills just the one that
		/// matches PopupType.
		/// </summary>
		public readonly Collection<ResourceProductionBonusPopupItemContext> ResourceProductionBonuses = new Collection<ResourceProductionBonusPopupItemContext>();

		public readonly Collection<EmbassyBonusPopupItemContext> EmbassyBonuses = new Collection<EmbassyBonusPopupItemContext>();

		public readonly Collection<BunkerBonusPopupItemContext> BunkerBonuses = new Collection<BunkerBonusPopupItemContext>();

		public readonly Collection<OneColumnBonusPopupItemContext> OneColumnBonuses = new Collection<OneColumnBonusPopupItemContext>();

		public readonly Collection<TwoColumnBonusPopupItemContext> TwoColumnBonuses = new Collection<TwoColumnBonusPopupItemContext>();

		public readonly Collection<ExtractorRigBonusPopupItemContext> ExtractorRigBonuses = new Collection<ExtractorRigBonusPopupItemContext>();

		public readonly Collection<WarehouseBonusPopupItemContext> WarehouseBonuses = new Collection<WarehouseBonusPopupItemContext>();

		public readonly Collection<RadarBonusPopupItemContext> RadarBonuses = new Collection<RadarBonusPopupItemContext>();

		public readonly Collection<BuildingBankBonusPopupItemContext> BuildingBankBonuses = new Collection<BuildingBankBonusPopupItemContext>();

		protected override void Set()
		{
			// The static type must exist, so a missing type is reported as a
			// NullReferenceException rather than shown as an empty popup.
			SceneObjectType objectType = StaticData.GetObjectType(base.CurrentState.BuildTypeId);
			if (objectType == null)
				throw new NullReferenceException("Building SceneObjectType not found!");

			// Must be stored before FillPopupData runs, because its switch reads this field.
			_popupType = base.CurrentState.PopupType;
			// The title is the localized prefix, a space, then the type name.
			BuildingName.Set($"{Localizer.Instance.Localize("popups-bonusesInfo_title")} {objectType.Name}");
			FillPopupData(objectType);
		}

		private void FillPopupData(SceneObjectType sot)
		{
			// Non-buildings, and types without level data, leave every collection and the header
			// as they were.
			if (!sot.IsBuilding)
				return;
			BuildingLevelInfo[] levelInfos = sot.BuildingInfo.LevelInfos;
			if (levelInfos.Length < 1)
				return;
			// Stays -1 when the player has no building with this id, so no row matches and none is
			// highlighted.
			int currentLevel = -1;
			// The read context is disposed right after the lookup, and only the level leaves the
			// block.
			using (UserReadContext userReadContext = AppModel.ReadUser())
			{
				SceneObject building = userReadContext.Sector.GetBuilding(base.CurrentState.BuildId);
				if (building != null)
					currentLevel = building.Level;
			}
			switch (_popupType)
			{
				case PopupType.ResourceProductionBonusPopup:
					{
						// The resource kind comes from level 2's Resources, not level 1's; an
						// empty set leaves ResourceType unchanged.
						Resources resources = LeveledTypeInfoExtensions.GetLevelInfo<BuildingLevelInfo>(sot.BuildingInfo, 2).Resources;
						if (!resources.IsEmpty())
							ResourceType.Set((int)resources.ToResourcesType());
						SetBonuses(currentLevel, sot.BuildingInfo, ResourceProductionBonuses, (int level, bool needHighlight, BuildingLevelInfo buildingLevelInfo) => new ResourceProductionBonusPopupItemContext(level, needHighlight, buildingLevelInfo));
						int buildTypeId = base.CurrentState.BuildTypeId;
						// Only the uranium mine and the titanium shaft get a header text here;
						// other producers keep the previous one.
						if (buildTypeId != BuildingTypeId.BuildingIdUraniumMine)
						{
							if (buildTypeId == BuildingTypeId.BuildingIdTitaniumShaft)
								FirstBonusDescription.Set(Localizer.Instance.Localize("forms-formBuildingInfo_titaniumSecondBonusDecription"));
						}
						else
						{
							FirstBonusDescription.Set(Localizer.Instance.Localize("forms-formBuildingInfo_uraniumSecondBonusDecription"));
						}
						break;
					}
				case PopupType.EmbassyBonusPopup:
					SetBonuses(currentLevel, sot.BuildingInfo, EmbassyBonuses, (int level, bool needHighlight, BuildingLevelInfo buildingLevelInfo) => new EmbassyBonusPopupItemContext(level, needHighlight, buildingLevelInfo));
					break;
				case PopupType.BunkerBonusPopup:
					SetBonuses(currentLevel, sot.BuildingInfo, BunkerBonuses, (int level, bool needHighlight, BuildingLevelInfo buildingLevelInfo) => new BunkerBonusPopupItemContext(level, needHighlight, buildingLevelInfo));
					break;
				case PopupType.ExtractorRigBonusPopup:
					SetBonuses(currentLevel, sot.BuildingInfo, ExtractorRigBonuses, (int level, bool needHighlight, BuildingLevelInfo buildingLevelInfo) => new ExtractorRigBonusPopupItemContext(level, needHighlight, buildingLevelInfo));
					FirstBonusDescription.Set(Localizer.Instance.Localize("model-data-scenes-types-info-buildingTypeInfo-resourceMiningBoost"));
					break;
				case PopupType.WarehouseBonusPopup:
					SetBonuses(currentLevel, sot.BuildingInfo, WarehouseBonuses, (int level, bool needHighlight, BuildingLevelInfo buildingLevelInfo) => new WarehouseBonusPopupItemContext(level, needHighlight, buildingLevelInfo));
					break;
				case PopupType.RadarBonusPopup:
					SetBonuses(currentLevel, sot.BuildingInfo, RadarBonuses, (int level, bool needHighlight, BuildingLevelInfo buildingLevelInfo) => new RadarBonusPopupItemContext(level, needHighlight, buildingLevelInfo));
					break;
				case PopupType.BuildingBankBonusPopup:
					SetBonuses(currentLevel, sot.BuildingInfo, BuildingBankBonuses, (int level, bool needHighlight, BuildingLevelInfo buildingLevelInfo) => new BuildingBankBonusPopupItemContext(level, needHighlight, buildingLevelInfo));
					break;
				case PopupType.OneColumnBonusPopup:
					// Both one-column popup kinds fill OneColumnBonuses, and their items also
					// receive the building type id.
					SetBonuses(currentLevel, sot.BuildingInfo, OneColumnBonuses, (int level, bool needHighlight, BuildingLevelInfo buildingLevelInfo) => new OneColumnBonusPopupItemContext(level, needHighlight, base.CurrentState.BuildTypeId, buildingLevelInfo));
					// Housing estate and silver mine also set a resource type; trade gate and the
					// caravan types set only text; unlisted types set neither.
					switch (base.CurrentState.BuildTypeId)
					{
						case BuildingTypeId.BuildingIdHousingEstate:
							FirstBonusDescription.Set(Localizer.Instance.Localize("model-data-scenes-types-info-buildingTypeInfo-produces"));
							ResourceType.Set((int)ResourceTypeId.Money);
							break;
						case BuildingTypeId.BuildingIdSilverMine:
							FirstBonusDescription.Set(Localizer.Instance.Localize("model-data-scenes-types-info-buildingTypeInfo-produces"));
							ResourceType.Set((int)ResourceTypeId.Silver);
							break;
						case BuildingTypeId.BuildingIdTradeGate:
							FirstBonusDescription.Set(Localizer.Instance.Localize("model-data-scenes-types-info-buildingTypeInfo-caravans"));
							break;
						case BuildingTypeId.BuildingIdTransportService:
							FirstBonusDescription.Set(Localizer.Instance.Localize("model-data-scenes-types-info-buildingTypeInfo-caravanSpeed"));
							break;
						case BuildingTypeId.BuildingIdChamberOfCommerce:
							FirstBonusDescription.Set(Localizer.Instance.Localize("model-data-scenes-types-info-buildingTypeInfo-caravanCapacity"));
							break;
					}
					break;
				case PopupType.TwoColumnBonusPopup:
					// Two-column rows also receive the building type id, and only the senate and
					// the research center set a header.
					SetBonuses(currentLevel, sot.BuildingInfo, TwoColumnBonuses, (int level, bool needHighlight, BuildingLevelInfo buildingLevelInfo) => new TwoColumnBonusPopupItemContext(level, needHighlight, base.CurrentState.BuildTypeId, buildingLevelInfo));
					int buildTypeId2 = base.CurrentState.BuildTypeId;
					if (buildTypeId2 != BuildingTypeId.BuildingIdSenate)
					{
						if (buildTypeId2 == BuildingTypeId.BuildingIdResearchCenter)
							FirstBonusDescription.Set(Localizer.Instance.Localize("model-data-scenes-types-info-buildingTypeInfo-researchSpeed"));
					}
					else
					{
						FirstBonusDescription.Set(Localizer.Instance.Localize("model-data-scenes-types-info-buildingTypeInfo-buildingSpeed"));
					}
					break;
				// Uses the same collection and item type as the one-column case, but a different
				// set of building types for the header.
				case PopupType.OneColumnBonusStaticTablePopup:
					SetBonuses(currentLevel, sot.BuildingInfo, OneColumnBonuses, (int level, bool needHighlight, BuildingLevelInfo buildingLevelInfo) => new OneColumnBonusPopupItemContext(level, needHighlight, base.CurrentState.BuildTypeId, buildingLevelInfo));
					switch (base.CurrentState.BuildTypeId)
					{
						case BuildingTypeId.BuildingIdIndustrialSyndicate:
							FirstBonusDescription.Set(Localizer.Instance.Localize("model-data-scenes-types-info-buildingTypeInfo-mine"));
							break;
						case BuildingTypeId.BuildingIdFinancialCorporation:
							FirstBonusDescription.Set(Localizer.Instance.Localize("model-data-scenes-types-info-buildingTypeInfo-creditMiningBoost"));
							ResourceType.Set((int)ResourceTypeId.Money);
							break;
						case BuildingTypeId.BuildingIdUraniumPreparationFactory:
							FirstBonusDescription.Set(Localizer.Instance.Localize("model-data-scenes-types-info-buildingTypeInfo-uraniumMiningBoost"));
							ResourceType.Set((int)ResourceTypeId.Uranium);
							break;
						case BuildingTypeId.BuildingIdMetallurgicalComplex:
							FirstBonusDescription.Set(Localizer.Instance.Localize("model-data-scenes-types-info-buildingTypeInfo-titaniteMiningBoost"));
							ResourceType.Set((int)ResourceTypeId.Titanite);
							break;
						case BuildingTypeId.BuildingIdDetectors:
							FirstBonusDescription.Set(Localizer.Instance.Localize("model-data-scenes-types-info-buildingTypeInfo-defenceFromIntelligence"));
							break;
						// Both wall variants and the gun turrets share the defence header.
						case BuildingTypeId.BuildingIdWallLevel1:
						case BuildingTypeId.BuildingIdWallLevel1Gate:
						case BuildingTypeId.BuildingIdGunTurrets:
							FirstBonusDescription.Set(Localizer.Instance.Localize("model-data-scenes-types-info-buildingTypeInfo-defence"));
							break;
						case BuildingTypeId.BuildingIdHeroCraftWorkshop:
							FirstBonusDescription.Set(Localizer.Instance.Localize("forms-BuildingInfo_heroWorkshopBonus_craftSpeed"));
							break;
					}
					break;
			}
		}

		/// <summary>
		/// Builds one item per level, numbered from 1, and hands the whole list to the collection
		/// in one Set call. For example, three levels with currentLevel 2 give items 1, 2 and 3,
		/// with only item 2 highlighted; currentLevel -1 highlights none. T must derive from
		/// BaseBonusPopupItemContext so the sort can read BonusLevel.
		/// </summary>
		private static void SetBonuses<T>(int currentLevel, BuildingTypeInfo buildingTypeInfo, Collection<T> bonusesProperty, Func<int, bool, BuildingLevelInfo, T> itemCreator) where T : BaseBonusPopupItemContext
		{
			BuildingLevelInfo[] levelInfos = buildingTypeInfo.LevelInfos;
			var list = new System.Collections.Generic.List<T>();
			for (int i = 0; i < levelInfos.Length; i++)
			{
				// Level info is fetched by its 1-based level, so index i maps to level i + 1.
				list.Add(itemCreator(i + 1, currentLevel == i + 1, LeveledTypeInfoExtensions.GetLevelInfo<BuildingLevelInfo>(buildingTypeInfo, i + 1)));
			}
			// Sorts rows by BonusLevel in ascending order; each factory passes the level to the
			// base constructor, which sets BonusLevel.
			list.Sort((T x, T y) => x.BonusLevel.Value.CompareTo(y.BonusLevel.Value));
			bonusesProperty.Set(list);
		}

		/// <summary>
		/// Closes through the base popup, passing false.
		/// </summary>
		public void ClosePopup()
		{
			Close(false);
		}

		public class State
		{
			/// <summary>
			/// Id of the player's building, used to look up its current level in the sector.
			/// </summary>
			public long BuildId;

			/// <summary>
			/// Static type id, which selects the SceneObjectType and the per-type header text.
			/// </summary>
			public int BuildTypeId;

			/// <summary>
			/// Selects which collection and item type the popup fills.
			/// </summary>
			public PopupType PopupType;
		}
	}
}
