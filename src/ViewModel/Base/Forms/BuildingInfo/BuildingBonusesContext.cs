/*
 * Holds the bonus lists shown for a building and opens the matching bonus popup on request. Set
 * records the building's type id and id, then fills the current-level and next-level bonus
 * collections and three display flags. Which lists get filled depends on the flags in the bonus
 * type argument. The stored ids are the only state OnBonusesDescriptionClick reads, so the click
 * does nothing until Set has run with a non-null object. The click then maps the type id to a
 * popup layout and hands both ids to the alert system.
 */
using System;
using Assets.Plugins.Runtime.Library.Extensions;
using Assets.ViewModel.Base.Common.Contextes;
using Assets.ViewModel.Base.Common.Contextes.Core;
using Assets.ViewModel.Base.Popups;
using Assets.Model.Base.Gameplay;
using Assets.Model.Base.Gameplay.Common;
using Assets.Model.Base.Gameplay.Common.SceneObjects;
using Assets.Model.Base.Gameplay.Static.Data;
using Assets.Model.Base.Common.Misc;
using Assets.Model.Base.Gameplay.Common.SceneObjectTypes;
using Assets.Model.Base.Gameplay.Static;

namespace Assets.ViewModel.Base.Forms.BuildingInfo
{
    public class BuildingBonusesContext : SimpleContext
    {
        public readonly Collection<BuildingBonusContext> CurrLevelBonus = new Collection<BuildingBonusContext>();
        public readonly Collection<BuildingBonusContext> NextLevelBonus = new Collection<BuildingBonusContext>();
        public readonly BoolProperty HasNextLevel = new BoolProperty();
        public readonly BoolProperty IsNotBuilt = new BoolProperty();
        public readonly BoolProperty DisplayBonusDetailsButton = new BoolProperty();
        /// <summary>
        /// Both ids start at -1 to mark that Set has not yet stored a building; the click handler
        /// tests the type id against this value.
        /// </summary>
        private int _buildTypeId = -1;
        private long _buildId = -1;

        public BuildingBonusesContext()
        {
        }

        /// <summary>
        /// A null object returns early and leaves the stored ids and every collection as they were.
        /// </summary>
        public void Set(SceneObject sceneObject, int level, BuildingBonusHelper.BuildingBonusType type)
        {
            if (sceneObject == null)
                return;
            _buildTypeId = sceneObject.TypeId;
            _buildId = sceneObject.Id;
            SetBonusInfo(sceneObject, level, type);
        }

        private void SetBonusInfo(SceneObject sceneObject, int level, BuildingBonusHelper.BuildingBonusType type)
        {
            int typeId = sceneObject.TypeId;
            // The details button needs an upgradeable building, and it stays off for titanium and
            // uranium ore even when they are upgradeable.
            DisplayBonusDetailsButton.Set(sceneObject.IsUpgradeable && typeId != BuildingTypeId.BuildingIdTitaniumOre && typeId != BuildingTypeId.BuildingIdUraniumOre);
            HasNextLevel.Set(sceneObject.IsUpgradeable);
            IsNotBuilt.Set(!sceneObject.IsBuilt);
            // The bonus type is a flags value, so a caller may ask for current, next or both; each
            // flag is tested on its own.
            if (type.HasFlag(BuildingBonusHelper.BuildingBonusType.CurrentLevel))
                CurrLevelBonus.Set(BuildingBonusHelper.GetBonuses(sceneObject.Type, level, sceneObject.Level));
            // Next-level bonuses use the object's NextLevel, while the current list uses the level
            // argument; both pass the object's own level as the last value. When the flag is
            // missing or there is no next level, the list is emptied so that entries from an
            // earlier call do not remain.
            if (type.HasFlag(BuildingBonusHelper.BuildingBonusType.NextLevel) && HasNextLevel.Value)
                NextLevelBonus.Set(BuildingBonusHelper.GetBonuses(sceneObject.Type, sceneObject.NextLevel, sceneObject.Level));
            else
                NextLevelBonus.Clear();
        }

        public void OnBonusesDescriptionClick()
        {
            // Guards against a click before Set has stored a building; type ids that no case lists
            // fall through the switch and open nothing.
            if (_buildTypeId < 0)
                return;
            // Several building types share one popup layout and are grouped by case. For example,
            // a Senate or Research Center opens the two-column popup, while a Bank has a layout of
            // its own.
            switch (_buildTypeId)
            {
                case BuildingTypeId.BuildingIdHousingEstate:
                case BuildingTypeId.BuildingIdTradeGate:
                case BuildingTypeId.BuildingIdChamberOfCommerce:
                case BuildingTypeId.BuildingIdTransportService:
                case BuildingTypeId.BuildingIdSilverMine:
                    OpenBonusPopup(_buildId, _buildTypeId, PopupType.OneColumnBonusPopup);
                    break;
                case BuildingTypeId.BuildingIdSenate:
                case BuildingTypeId.BuildingIdResearchCenter:
                    OpenBonusPopup(_buildId, _buildTypeId, PopupType.TwoColumnBonusPopup);
                    break;
                case BuildingTypeId.BuildingIdUraniumPreparationFactory:
                case BuildingTypeId.BuildingIdMetallurgicalComplex:
                case BuildingTypeId.BuildingIdFinancialCorporation:
                case BuildingTypeId.BuildingIdDetectors:
                case BuildingTypeId.BuildingIdGunTurrets:
                case BuildingTypeId.BuildingIdHeroCraftWorkshop:
                case BuildingTypeId.BuildingIdWallLevel1:
                case BuildingTypeId.BuildingIdWallLevel1Gate:
                case BuildingTypeId.BuildingIdIndustrialSyndicate:
                    OpenBonusPopup(_buildId, _buildTypeId, PopupType.OneColumnBonusStaticTablePopup);
                    break;
                case BuildingTypeId.BuildingIdUraniumMine:
                case BuildingTypeId.BuildingIdTitaniumShaft:
                    OpenBonusPopup(_buildId, _buildTypeId, PopupType.ResourceProductionBonusPopup);
                    break;
                case BuildingTypeId.BuildingIdBunker:
                    OpenBonusPopup(_buildId, _buildTypeId, PopupType.BunkerBonusPopup);
                    break;
                case BuildingTypeId.BuildingIdConsulate:
                    OpenBonusPopup(_buildId, _buildTypeId, PopupType.EmbassyBonusPopup);
                    break;
                case BuildingTypeId.BuildingIdWarehouse:
                    OpenBonusPopup(_buildId, _buildTypeId, PopupType.WarehouseBonusPopup);
                    break;
                case BuildingTypeId.BuildingIdIndustrialRadar:
                    OpenBonusPopup(_buildId, _buildTypeId, PopupType.RadarBonusPopup);
                    break;
                case BuildingTypeId.BuildingIdExtractorRig:
                    OpenBonusPopup(_buildId, _buildTypeId, PopupType.ExtractorRigBonusPopup);
                    break;
                case BuildingTypeId.BuildingIdBank:
                    OpenBonusPopup(_buildId, _buildTypeId, PopupType.BuildingBankBonusPopup);
                    break;
            }
        }

        /// <summary>
        /// Packs the building id, type id and popup type into the popup's state and opens it; the
        /// popup type serves both as the alert key and as data inside the state.
        /// </summary>
        private static void OpenBonusPopup(long buildId, int buildTypeId, PopupType popupType)
        {
            var popupState = new BonusesPopupContext.State
            {
                BuildId = buildId,
                BuildTypeId = buildTypeId,
                PopupType = popupType
            };
            AppViewModel.Alerts.Open(popupType, popupState);
        }
    }
}
