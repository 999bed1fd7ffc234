/*
 * Backs one troop cell in the troop-sending form. Set fills the bindable properties from a troop
 * type and counts. SetSelectedCount, SelectAllTroops and UnselectAllTroops later change the
 * selection and refresh the count text, selectability and strategist progress. For strategist
 * troops, SetStrategistProgress asks the model for the support group that would spawn with the
 * chosen troops and turns its size and bonus into capped progress values and labels. A first tap
 * focuses the cell through OnFocusedCallback; a tap on a focused cell, or any tap in single-tap
 * mode, opens the unit info form. Set is expected to run first, since OnOpenCallback and the
 * strategy code read the troop type it stores.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Assets.Model.Base;
using Assets.Model.Base.Gameplay;
using Assets.Model.Base.Gameplay.Common.SceneObjectTypes.Info;
using Assets.Model.Base.Gameplay.Static;
using Assets.Model.Base.Gameplay.Troops;
using Assets.Model.Base.Gameplay.Units;
using Assets.ViewModel.Base.Common.Contextes.Core;
using Assets.ViewModel.Base.Common.Contextes;
using Assets.ViewModel.Base.Controls;
using Assets.ViewModel.Base.Forms.UnitInfo;
using Assets.Model.Base.Gameplay.Common.SceneObjectTypes;


namespace Assets.ViewModel.Base.Forms.SendTroops {
    public class TroopCellContext : SimpleContext {
        /// <summary>
        /// Static, so it is shared by every cell. Set and SetSelectedCount raise it with the cell's
        /// troop kind whenever the selected count equals the total, including when both are zero.
        /// </summary>
        public static event Action<int> SelectedCellTroops;

        public readonly IntProperty Type = new IntProperty();
        public readonly IntProperty TroopKind = new IntProperty();
        public readonly LongProperty TotalCount = new LongProperty();
        public readonly LongProperty SelectedCount = new LongProperty();
        public readonly StringProperty Count = new StringProperty();
        public readonly StringProperty StrategyProgress = new StringProperty();
        public readonly LongProperty StrategyProgressMinValue = new LongProperty();
        public readonly LongProperty StrategyProgressValue = new LongProperty();
        public readonly LongProperty StrategyProgressLimit = new LongProperty();
        public readonly LongProperty StrategyProgressActualValue = new LongProperty();
        public readonly StringProperty StrategyBonus = new StringProperty();
        public readonly StringProperty StrategyBonusLimit = new StringProperty();
        public readonly LongProperty StrategyBonusValue = new LongProperty();
        public readonly LongProperty StrategyBonusActualValue = new LongProperty();
        public readonly LongProperty StrategyBonusLimitValue = new LongProperty();
        
        public readonly BoolProperty IsDefensiveUnit = new BoolProperty();
        public readonly BoolProperty IsAttackingUnit = new BoolProperty();
        public readonly BoolProperty IsReconUnit = new BoolProperty();
        public readonly BoolProperty IsFocused = new BoolProperty();
        public readonly BoolProperty IsStrategy = new BoolProperty();
        /// <summary>
        /// Starts equal to IsStrategy, but Set(TroopCellContext) can mark a non-strategist cell as
        /// part of a strategy group by copying true from another cell.
        /// </summary>
        public readonly BoolProperty IsInStrategyGroup = new BoolProperty();
        public readonly BoolProperty IsSelectable = new BoolProperty();
        public readonly BoolProperty IsLossesDisplay = new BoolProperty();
        public readonly Property<SceneObjectType> TroopType = new Property<SceneObjectType>();
        public readonly StringProperty IconUrl = new StringProperty();
        public readonly BoolProperty IsBundleImage = new BoolProperty();
        public Action<TroopCellContext> OnFocusedCallback;
        /// <summary>
        /// Invoked by SetSelectedCount with the troop kind when the cell is a strategist or is in a
        /// strategy group.
        /// </summary>
        public Action<TroopsKindId> OnStrategyProgressChanged;

        /// <summary>
        /// Set passes isLossesDisplay into this, so a losses cell opens unit info on the first tap
        /// in OnOpenCallback.
        /// </summary>
        private bool _singleTapMode = false;
        private SceneObjectType _troopType = null;
        /// <summary>
        /// Kept from Set or the last SetStrategistProgress call, so SetSelectedCount can recompute
        /// strategist progress with the same troops.
        /// </summary>
        private Dictionary<int, long> _selectedTroops = null;
        private TroopsOwnerType _owner;
        private bool _isFormedHeroSquad;
        
        public void Set(SceneObjectType troopType, long totalCount, long selectedCount, bool isFocused,
                        Action<TroopCellContext> onFocusCallback, TroopsOwnerType owner = TroopsOwnerType.Own,
                        Dictionary<int, long> selectedTroops = null, bool isLossesDisplay = false,
                        bool isFormedHeroSquad = false) {
            _troopType = troopType;
            _owner = owner;
            
            TroopType.Set(_troopType);
            // The icon is taken from the level-1 entry of the type's graphics levels.
            IconUrl.Set(troopType.GraphicsInfo.LevelDictionary[1].FrameName);
            var troopsType = (TroopsTypeId)troopType.Id;
            IsBundleImage.Set(troopsType.IsMutant() || troopsType.IsImperial() || troopsType.IsSpecialForce());
            IsLossesDisplay.Set(isLossesDisplay);

            Type.Set(troopType.Id);
            TroopKind.Set((int) troopType.TroopsInfo.KindId);
            TotalCount.Set(totalCount);
            SelectedCount.Set(selectedCount);
            var unitTypeClass = troopType.TroopsInfo.KindId;
            IsDefensiveUnit.Set(unitTypeClass == TroopsKindId.Defensive);
            IsAttackingUnit.Set(unitTypeClass == TroopsKindId.Attacking);
            IsReconUnit.Set(unitTypeClass == TroopsKindId.Recon);
            IsFocused.Set(isFocused);
            // In losses display, IsStrategy and IsInStrategyGroup keep whatever values they held
            // before this call.
            if (!isLossesDisplay) {
                IsStrategy.Set(_troopType.IsStrategist);
                IsInStrategyGroup.Set(IsStrategy.Value);
            }
            // Must run before IsSelectable and Count are set, because both read the
            // formed-hero-squad flag stored here.
            SetViewMode(isLossesDisplay, isFormedHeroSquad);
            IsSelectable.Set(CellIsSelectable());
            Count.Set(GetCellCount());

            if (SelectedCellTroops != null && SelectedCount.Value == TotalCount.Value) {
                SelectedCellTroops(TroopKind.Value);
            }
            
            StrategyProgressMinValue.Set(0);
            if (IsStrategy) {
                _selectedTroops = selectedTroops;
                // The progress limit is per-strategist capacity times the selected strategists;
                // for example, capacity 50 with 3 selected gives 150.
                StrategyProgressLimit.Set(troopType.TroopsInfo.SupportParameters.Capacity * SelectedCount.Value);
                SetBonusLimit(SelectedCount.Value);
                SetStrategistProgress(_selectedTroops);
            }
            // Assigned last, so the callback, which runs only for a focused cell, sees every
            // property already set.
            OnFocusedCallback = onFocusCallback;
            if (OnFocusedCallback != null && IsFocused) {
                OnFocusedCallback.Invoke(this);
            }
        }

        public void Set(TroopCellContext other) {
            // Passes no selected-troops dictionary and default losses and hero-squad flags. A
            // strategist copy therefore shows zero progress until SetStrategistProgress or
            // FillUpStrategyProgress is called.
            Set(StaticData.GetObjectType((int)other.Type),
                other.TotalCount.Value,
                other.TotalCount, // чтобы отображалось полное стадо
                other.IsFocused,
                other.OnFocusedCallback,
                other._owner);
            // Only a true flag is copied, because the inner Set has already reset
            // IsInStrategyGroup to this cell's own IsStrategy.
            if (other.IsInStrategyGroup) {
                IsInStrategyGroup.Set(other.IsInStrategyGroup);
            }
        }

        public void SetViewMode(bool singleTapMode, bool isViewingFormedHeroSquad = false) {
            _singleTapMode = singleTapMode;
            _isFormedHeroSquad = isViewingFormedHeroSquad;
        }
        
        public void SelectAllTroops() {
            // Does nothing when the total is zero.
            if ((int)TotalCount.Value > 0) {
                SetSelectedCount((int)TotalCount.Value);
            }
        }

        public void UnselectAllTroops() {
            SetSelectedCount(0);
        }

        public void OnOpenCallback() {
            // Opening requires single-tap mode or a cell that is already focused; otherwise the
            // tap only focuses the cell.
            if (_singleTapMode || IsFocused.Value) {
                var unitSource = UnitWrapperReadOnly.UnitSource.NonBuyingSource;
                if (((TroopsTypeId)TroopType.Value.Id).IsUpgradableUnit()) {
                    unitSource = UnitWrapperReadOnly.UnitSource.UpgradableUnit;
                }
                
                AppViewModel.Forms.Open(FormType.UnitInfoForm,
                    new UnitInfoContext.State(
                        TroopType.Value, unitSource, null, _owner, _isFormedHeroSquad));
            } else {
                // The callback runs while IsFocused is still false, before this cell is marked as
                // focused.
                if (OnFocusedCallback != null) {
                    OnFocusedCallback(this);
                }
                IsFocused.Set(true);
            }
        }

        public void SetSelectedCount(int count) {
            // Caps the value at the total, so 15 with a total of 10 selects 10; lower values are
            // stored as given.
            SelectedCount.Set(count > TotalCount.Value ? TotalCount.Value : count);
            Count.Set(GetCellCount());
            IsSelectable.Set(CellIsSelectable());
            if (SelectedCellTroops != null && SelectedCount.Value == TotalCount.Value) {
                SelectedCellTroops(TroopKind.Value);
            }
            // The limit follows the new selection before progress is recalculated from the stored
            // troops.
            if (IsStrategy.Value) {
                StrategyProgressLimit.Set(_troopType.TroopsInfo.SupportParameters.Capacity * SelectedCount.Value);
                SetStrategistProgress(_selectedTroops);
            }
            if (OnStrategyProgressChanged != null) {
                if (IsInStrategyGroup.Value || IsStrategy.Value) {
                    OnStrategyProgressChanged((TroopsKindId)TroopKind.Value);
                }
            }
        }

        public void FillUpStrategyProgress(Dictionary<int, long> troops) {
            // Skips non-strategists and cells that Set has not filled yet.
            if (!IsStrategy || _troopType == null) {
                return;
            }
            // Uses the whole stack instead of the selection, so every troop in the cell counts
            // toward the limit and the progress.
            StrategyProgressLimit.Set(_troopType.TroopsInfo.SupportParameters.Capacity * TotalCount.Value);
            SetStrategistProgress(troops, true);
        }
        
        
        /// <summary>
        /// Устанавливает актуальный прогресс харизматика (стратега)
        /// </summary>
        /// <param name="selectedTroops">Юниты, выбранные для спавна</param>
        /// <param name="takeAllTheGroup">
        /// Если true, то при расчете будут использоваться все юниты из диалога,
        /// иначе - только выбранные для спавна
        /// </param>
        public void SetStrategistProgress(Dictionary<int, long> selectedTroops, bool takeAllTheGroup = false) {
            // Stored even for non-strategists, before the early return.
            _selectedTroops = selectedTroops;
            if (!IsStrategy.Value) { 
                return;
            }
            var numberOfTroopsToSpawn = takeAllTheGroup ? TotalCount.Value : SelectedCount.Value;
            long currentVolume = 0;
            double currentBonusVolume = 0;
            // A null or empty dictionary leaves both volume and bonus at zero without reading the
            // model.
            if (selectedTroops != null && selectedTroops.Count > 0) {
                // The using block disposes of the model context once the group and bonus have been
                // read.
                using (var modelContext = AppModel.ReadUserOrUseCurrent()) {
                    var groupToSpawn =
                        modelContext.Troops.GetStrategyExistingSupportGroup(TroopType,
                            selectedTroops, numberOfTroopsToSpawn);
                    currentBonusVolume = modelContext.Troops.GetStrategyCurrentBonus(TroopType, groupToSpawn);
                    currentVolume = groupToSpawn.Sum(troop => troop.Value);
                }
            }
            // Progress is capped at the limit, while the raw volume is kept separately. For
            // example, volume 180 with limit 150 gives value 150, actual 180 and text 150/150.
            long progressValue = currentVolume > StrategyProgressLimit.Value ? StrategyProgressLimit.Value : currentVolume;
            StrategyProgressActualValue.Set(currentVolume);
            StrategyProgressValue.Set(progressValue);
            StrategyProgress.Set($"{progressValue}/{StrategyProgressLimit.Value}");
            
            
            //BONUS
            if (_troopType == null || _troopType.TroopsInfo.SupportParameters == null) {
                return;
            }
            SetBonusLimit(numberOfTroopsToSpawn);

            // Capped at the bonus limit and truncated toward zero. For example, bonus 37.8 gives
            // 30 under limit 30 and 37 under limit 40; the actual value is also truncated.
            var currentBonus = currentBonusVolume > StrategyBonusLimitValue.Value
                                   ? StrategyBonusLimitValue.Value
                                   : (long) currentBonusVolume;
            StrategyBonusValue.Set(currentBonus);
            StrategyBonusActualValue.Set((long) currentBonusVolume);
            
            var stringType = Localization.Get("model-data-scenes-types-info-buildingTypeInfo-bonus");
            // Builds the localized bonus label, a space and the capped bonus; the limit goes into
            // a separate "/ limit" string.
            var strategyBonus = $"{stringType}" + " " + $"{currentBonus}";
            var strategyBonusLimit = $"/ {StrategyBonusLimitValue.Value}";
            StrategyBonus.Set(strategyBonus);
            StrategyBonusLimit.Set(strategyBonusLimit);
        }

        private void SetBonusLimit(long count) {
            // The limit is the kind's maximum support stat times the count; any other kind leaves
            // the previous limit unchanged.
            switch (TroopType.Value.TroopsInfo.KindId) {
                case TroopsKindId.Attacking:
                    StrategyBonusLimitValue.Set((long)TroopType.Value.TroopsInfo.SupportParameters.MaxAttack * count);
                    break;
                case TroopsKindId.Defensive:
                    StrategyBonusLimitValue.Set((long)TroopType.Value.TroopsInfo.SupportParameters.MaxDefence * count);
                    break;
                case TroopsKindId.Recon:
                    StrategyBonusLimitValue.Set((long)TroopType.Value.TroopsInfo.SupportParameters.MaxIntelligence * count);
                    break;
            }
        }
        
        private bool CellIsSelectable() {
            // A cell is not selectable with an empty selection, in losses display, or for a formed
            // hero squad.
            return SelectedCount.Value > 0 && !IsLossesDisplay && !_isFormedHeroSquad;
        }
        
        /// <summary>
        /// Losses show selected/total, a formed hero squad shows the total, and otherwise the cell
        /// shows the troops left unselected; for example, total 10 with 3 selected shows 7.
        /// </summary>
        private string GetCellCount() {
            if (IsLossesDisplay) {
                return $"{SelectedCount.Value}/{TotalCount.Value}";
            }
            
            if (_isFormedHeroSquad) {
                return TotalCount.Value.ToString();
            }
            
            return (TotalCount.Value - SelectedCount.Value).ToString();
        }
    }
}
