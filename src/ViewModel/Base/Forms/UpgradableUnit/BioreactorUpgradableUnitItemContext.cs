/*
 * View model for one upgradable unit card. It holds a scene object type and, on refresh, fills the
 * level text, icon, lock state, required upgrade-item count, owned unit count and three troop
 * stats formatted as strings. Set stores the type and asks the base class to mark the card dirty
 * and resubscribe. Subscribe listens to that type's buyable changes and to units being added or
 * removed. An owner such as the upgrade form can call SetInitialUnitsCount to replace the user's
 * real count with a preview number. The button opens the upgrade form for this type, except for
 * UpgradeableUnit11, which opens the unit buying form instead.
 */
using Assets.Model.Base.Common.Misc;
using Assets.Model.Base.Gameplay;
using Assets.Model.Base.Gameplay.Common.SceneObjects;
using Assets.Model.Base.Gameplay.Common.SceneObjectTypes;
using Assets.Model.Base.Gameplay.Common.SceneObjectTypes.Info;
using Assets.Model.Base.Gameplay.EntityEffects.Data;
using Assets.Model.Base.Gameplay.Items.Data;
using Assets.Model.Base.Gameplay.Troops;
using Assets.Model.Base.Gameplay.Units;
using Assets.Model.Base.Gameplay.Users.Data;
using Assets.ViewModel.Base.Common.Contextes;
using Assets.ViewModel.Base.Common.Contextes.Core;
using Assets.ViewModel.Base.Controls;
using System;

namespace Assets.ViewModel.Base.Forms.UpgradableUnit
{
    public class BioreactorUpgradableUnitItemContext : RefreshableContext
    {
        private SceneObjectType _sot;
        /// <summary>
        /// Assigned only in Refresh; OnBtnClick reads it to choose which form to open.
        /// </summary>
        private TroopsTypeId _typeId;
        /// <summary>
        /// Null means the displayed count comes from the user's troops; once set, the stored number
        /// is shown instead.
        /// </summary>
        private Int32? _unitsCount;

        public readonly StringProperty OffDeffPoints = new StringProperty();
        public readonly StringProperty ResourcesCapacity = new StringProperty();
        public readonly StringProperty CreditsPerHour = new StringProperty();
        public readonly LongProperty UnitsCount = new LongProperty();
        public readonly StringProperty LvlString = new StringProperty();
        public readonly IntProperty Level = new IntProperty();
        public readonly StringProperty IconUrl = new StringProperty();
        public readonly BoolProperty IsAvailable = new BoolProperty();
        public readonly IntProperty RequaredItemsCount = new IntProperty();

        public BioreactorUpgradableUnitItemContext(SceneObjectType type)
            : this()
        {
            Set(type);
        }

        /// <summary>
        /// Leaves the type null. Subscribe and Refresh return early until Set supplies one.
        /// </summary>
        public BioreactorUpgradableUnitItemContext()
        {
        }

        public void Set(SceneObjectType sot)
        {
            _sot = sot;
            // A new type needs fresh subscriptions, because the buyable event registered in
            // Subscribe belongs to a specific type.
            MarkAsDirtyAndResubscribe();
        }

        public void SetInitialUnitsCount(int unitsCount)
        {
            // Nothing in this class clears the value, so later refreshes keep showing it.
            _unitsCount = unitsCount;
        }

        protected override void Subscribe(UserReadContext user)
        {
            if (_sot == null)
            {
                return;
            }

            Subscriber.Enable(user.Buying.GetBuyingObject(_sot).BuyableOnChanged);
            Subscriber.Enable<Unit>(user.Units.OnUnitAdded);
            Subscriber.Enable<Unit>(user.Units.OnUnitRemoved);
        }

        protected override void Refresh(UserReadContext user)
        {
            if (_sot == null)
            {
                return;
            }

            if (_sot.TroopsInfo.Level.HasValue)
            {
                LvlString.Set(Assets.Model.Base.Common.Localization.Localizer.Instance.Localize("forms-uuUpgradeForm_unitLevelTitle", _sot.TroopsInfo.Level.Value));
            }

            // The icon always comes from the level 1 graphics entry, so that key must exist.
            IconUrl.Set(_sot.GraphicsInfo.LevelDictionary[1].FrameName);

            _typeId = (TroopsTypeId)_sot.Id;
            // The displayed level is one below the value GetUpgradableUnitLevel returns; for
            // example 3 is shown as 2.
            Level.Set(_typeId.GetUpgradableUnitLevel() - 1);

            var sot = user.Buying.GetBuyingObject(_sot);
            if (sot != null)
            {
                IsAvailable.Set(!sot.Buyable.IsLocked);
                var levelInfo = sot.Type.SaleableInfo.GetLevelInfo<SaleableLevelInfo>(1);
                // RequaredItemsCount is updated only when the level 1 sale info asks for a
                // positive number of UnitUpgradeItem. Otherwise the property keeps its previous
                // value.
                if (levelInfo.RequiredItemsCountByTypeId != null && levelInfo.RequiredItemsCountByTypeId.ContainsKey((Int32)ItemTypeId.UnitUpgradeItem) && levelInfo.RequiredItemsCountByTypeId[(Int32)ItemTypeId.UnitUpgradeItem] > 0)
                {
                    RequaredItemsCount.Set(levelInfo.RequiredItemsCountByTypeId[(Int32)ItemTypeId.UnitUpgradeItem]);
                }
            }
            // With a preview count of 4, the card shows 4; with no preview count, it shows the
            // user's real troop count for this type.
            UnitsCount.Set(_unitsCount ?? TroopsHelper.GetUserTroopsCountByKindId(user, _sot.Id));
            ResourcesCapacity.Set(user.EntityEffects.GetTroopStat(_sot.Id, EntityStatKindId.TroopsResourcesCapacity, false).GetValueText(true, false, true));
            // The consumption value is followed by a space and a localized maintenance-cost
            // suffix.
            CreditsPerHour.Set(user.EntityEffects.GetTroopStat(_sot.Id, EntityStatKindId.TroopsConsumption, false).GetValueText(true, false, true) + " " + Assets.Model.Base.Common.Localization.Localizer.Instance.Localize("forms-UnitInfoControl-maintainCost"));
            OffDeffPoints.Set(user.EntityEffects.GetTroopStat(_sot.Id, EntityStatKindId.TroopsAttack, false).GetValueText(true, false, true));
        }

        public void OnBtnClick()
        {
            // The upgrade form receives the type id one below this card's id as its source level,
            // so it works from adjacent ids.
            if (_typeId != TroopsTypeId.UpgradeableUnit11)
            {
                AppViewModel.Forms.Open(
                    FormType.UpgradableUnitUpgradeForm,
                    new UpgradableUnitUpgradeFormContext.State((TroopsTypeId)_sot.Id-1, (TroopsTypeId)_sot.Id
                    )
                );
            }
            else
            {
                AppViewModel.Forms.Open(
                    FormType.UnitBuyingForm,
                    new Assets.ViewModel.Base.Forms.UnitInfo.UnitInfoContext.State(
                        _sot,
                        UnitWrapperReadOnly.UnitSource.UpgradableUnit
                    )
                );
            }
        }

        public void OnItemIconClicked()
        {
            AppViewModel.Forms.Open(
                FormType.UnitInfoForm,
                new Assets.ViewModel.Base.Forms.UnitInfo.UnitInfoContext.State(
                    _sot,
                    UnitWrapperReadOnly.UnitSource.UpgradableUnit
                )
            );            
        }
    }
}
