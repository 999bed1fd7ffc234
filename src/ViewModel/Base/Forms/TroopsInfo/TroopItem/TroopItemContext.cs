/*
 * Holds the display state of one troop entry in a troops list and opens its info form when
 * clicked. Set fills the bindable properties from a Params value. It first checks whether a robot
 * troop maps to a building, and a building found there replaces the troop both as the shown
 * UnitType and as the form OnOpenUnitInfo opens. SetStrategyInfo passes strategy counts to the
 * nested StrategyTroop and does nothing until Set has stored a scene object type. CheckBunkerMark
 * and CheckKindIdType test the stored state against optional filter values.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using Assets.Model.Base.Common.Misc;
using Assets.Model.Base.Gameplay;
using Assets.Model.Base.Gameplay.Common.SceneObjectTypes;
using Assets.Model.Base.Gameplay.Common.SceneObjectTypes.Info;
using Assets.Model.Base.Gameplay.Static;
using Assets.Model.Base.Gameplay.Troops;
using Assets.Model.Base.Gameplay.Units;
using Assets.ViewModel.Base.Common.Contextes;
using Assets.ViewModel.Base.Common.Contextes.Core;
using Assets.ViewModel.Base.Controls;
using Assets.ViewModel.Base.Forms.BuildingInfo;
using Assets.ViewModel.Base.Forms.UnitInfo;


namespace Assets.ViewModel.Base.Forms.TroopsInfo.TroopItem
{
    public class TroopItemContext : SimpleContext
    {
        #region ReadData

        /// <summary>
        /// Filled only by SetStrategyInfo, not by Set.
        /// </summary>
        public readonly StrategyTroopItemContext StrategyTroop = new StrategyTroopItemContext();
        public readonly BoolProperty IsSupportGroupMember = new BoolProperty();

        public readonly IntProperty ColorIndex = new IntProperty();
        public readonly IntProperty TroopTypeIndex = new IntProperty();
        public readonly Property<SceneObjectType> UnitType = new Property<SceneObjectType>();
        public readonly StringProperty Name = new StringProperty();
        public readonly StringProperty CountAndLooses = new StringProperty();
        /// <summary>
        /// Losses divided by total, computed only in Info mode; 25 losses out of 100 gives 0.25.
        /// </summary>
        public readonly FloatProperty CountLoosesRation = new FloatProperty();
        public readonly IntProperty KindId = new IntProperty();
        public readonly StringProperty IconUrl = new StringProperty();
        public readonly BoolProperty IsBundleImage = new BoolProperty();
        #endregion

        /// <summary>
        /// Input for Set, kept whole in TroopParams after a successful Set.
        /// </summary>
        public struct Params
        {
            public SceneObjectType Sot;
            public TroopsCount Count;
            public TroopsOwnerType TroopsOwnerType;
            public TroopMutationType MutationType;
            //for calculating antigen
            public double MaxAntigen;
            public TroopsGroupId GroupId;

            public TroopsItemHelper.TroopType TroopType;

            public TroopsUsageType UsageType;
            public bool IsRefresh;
        }

        public int Id { get; private set; }

        public SceneObjectType SceneObjType { get; private set; }

        public event Action<SceneObjectType> OnOpen;

        private TroopsOwnerType _troopsOwnerType;
        /// <summary>
        /// Set only by MarkAsBunkerTroops and never cleared here, so it survives later Set calls.
        /// </summary>
        public bool MarkedAsBunker { get; private set; }
        public Params TroopParams;

        #region Data part

        /// <summary>
        /// A null Sot leaves every property and field as it was, including the building fields and
        /// TroopParams.
        /// </summary>
        public void Set(Params data)
        {
            if (data.Sot == null)
                return;

            // Must run before SetTexture. SetTexture shows the building found here in place of the
            // troop. The building fields are reset on every call, so each Set decides them afresh.
            CheckIfThisIsBuilding(data);

            ColorIndex.Set((int)data.Sot.TroopsInfo.KindId);

            TroopParams = data;

            _troopsOwnerType = data.TroopsOwnerType;
            SceneObjType = data.Sot;
            Id = SceneObjType.Id;
            TroopTypeIndex.Set((int)data.TroopType);
            Name.Set(SceneObjType.Name);
            SetCountAndLooses(data.Count, data.UsageType);
            SetTexture(SceneObjType);
            KindId.Set((int)SceneObjType.TroopsInfo.KindId);
            // Reads the entry under level key 1, so the type's graphics info must hold that level.
            IconUrl.Set(SceneObjType.GraphicsInfo.LevelDictionary[1].FrameName);

            var troopsType = (TroopsTypeId)SceneObjType.Id;

            // The scene object type id is read as a TroopsTypeId; mutant, imperial and
            // special-force troops get a bundle image.
            IsBundleImage.Set(troopsType.IsMutant() || troopsType.IsImperial() || troopsType.IsSpecialForce());
        }

        /// <summary>
        /// Only troops in the Robots group with an entry in TroopIdToBuildingId map to a building;
        /// the pair holds the building type id as key and the building level as value.
        /// </summary>
        private void CheckIfThisIsBuilding(Params data)
        {
            KeyValuePair<int, int> buildType;
            _buildingSot = null;
            _buildingLevel = 0;
            if (data.GroupId == TroopsGroupId.Robots &&
                StaticData.Current.TroopIdToBuildingId.TryGetValue(data.Sot.Id, out buildType))
            {
                _buildingSot = StaticData.GetObjectType(buildType.Key);
                _buildingLevel = buildType.Value;
            }
        }

        private SceneObjectType _buildingSot;
        private int _buildingLevel;

        public void SetStrategyInfo(UserReadContext user, TroopsCount strategyCount, Dictionary<int, long> supportGroup)
        {
            if (SceneObjType == null)
                return;

            StrategyTroop.Set(user, SceneObjType, strategyCount, supportGroup);
        }

        /// <summary>
        /// Info mode shows the helper's count string and computes the loss ratio, falling back to 0
        /// when either count is missing. Selectable shows only the total, in invariant culture, so
        /// no group separators appear. Any other usage type leaves the text empty and
        /// CountLoosesRation unchanged.
        /// </summary>
        private void SetCountAndLooses(TroopsCount count, TroopsUsageType usageType)
        {
            var countAndLooses = string.Empty;
            switch (usageType)
            {
                case TroopsUsageType.Info:
                {
                    countAndLooses = TroopsItemHelper.GetCountString(count);

                    if (count.TotalCount.HasValue && count.LooseCount.HasValue)
                        CountLoosesRation.Set((float)count.LooseCount.Value/(float)count.TotalCount.Value);
                    else
                        CountLoosesRation.Set(0f);
                    break;
                }
                case TroopsUsageType.Selectable:
                {
                    if (count.TotalCount != null)
                        countAndLooses = count.TotalCount.Value.ToString(CultureInfo.InvariantCulture);
                    break;
                }
            }

            CountAndLooses.Set(countAndLooses);
        }

        private void SetTexture(SceneObjectType sot)
        {
            // A mapped building takes precedence over the troop's own type.
            UnitType.Set(_buildingSot ?? sot);
        }

        /// <summary>
        /// A null isBunker matches every item that has a scene object type. Otherwise the item
        /// matches only when MarkedAsBunker equals the value, so false matches items never marked.
        /// </summary>
        public bool CheckBunkerMark(bool? isBunker)
        {
            return SceneObjType != null && (!isBunker.HasValue || (MarkedAsBunker == isBunker && isBunker != null));
        }

        /// <summary>
        /// A null kind matches every item that has a scene object type. Otherwise the KindId
        /// property must equal the kind's integer value.
        /// </summary>
        public bool CheckKindIdType(TroopsKindId? troopsKindId)
        {
            return SceneObjType != null && (!troopsKindId.HasValue || (KindId != null && KindId.Value == (int)troopsKindId && troopsKindId != null));
        }

        #endregion

        #region Uses part

        /// <summary>
        /// Opens the building info form at the stored building level when Set found a building;
        /// otherwise it opens the unit info form with the stored owner type.
        /// </summary>
        public void OnOpenUnitInfo()
        {
            if (_buildingSot != null)
                AppViewModel.Forms.Open(FormType.BuildingInfoForm,
                    new BuildingInfoContext.State(_buildingSot, BuildingInfoContext.BuildingInfoMode.Info,
                        _buildingLevel));
            else
                AppViewModel.Forms.Open(FormType.UnitInfoForm,
                    new UnitInfoContext.State(SceneObjType, UnitWrapperReadOnly.UnitSource.NonBuyingSource, null,
                        _troopsOwnerType, false));
        }

        #endregion

        public void MarkAsBunkerTroops()
        {
            MarkedAsBunker = true;
        }

        /// <summary>
        /// Raises OnOpen with the current type, which is still null if Set has never succeeded.
        /// </summary>
        public void OnOpenCallback()
        {
            if (OnOpen != null)
                OnOpen(SceneObjType);
        }

        /// <summary>
        /// A click goes straight to the info form and does not raise OnOpen.
        /// </summary>
        public void OnClick()
        {
            OnOpenUnitInfo();
        }
    }
}
