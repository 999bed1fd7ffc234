/*
 * Builds the troop-selection state behind a send-troops form, using two troop groups: sector
 * troops and bunker troops. Set stores the initial state and mode configurator and wires the hero
 * block callbacks, so it must run before Update or any helper, because they all read _initialState
 * and _modeConfigurator. Update picks the sector troop source, filters both lists by order and
 * mode, and subtracts occupied troops and hero-squad troops. It then loads both groups, focuses a
 * cell and recomputes battle parameters from the result. After that, the focused cell's count is
 * edited through the slider, the input box, the calculator or the Increase/Decrease buttons. Every
 * path funnels into SliderSelectorChanged, which checks the value and keeps the hero squad
 * capacity in step.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Assets.Model.Base;
using Assets.Model.Base.Gameplay;
using Assets.Model.Base.Gameplay.Common.SceneObjectTypes;
using Assets.Model.Base.Gameplay.Common.SceneObjectTypes.Info;
using Assets.Model.Base.Gameplay.EntityEffects.Data;
using Assets.Model.Base.Gameplay.Static;
using Assets.Model.Base.Gameplay.Troops;
using Assets.Model.Base.Gameplay.Units;
using Assets.Model.Base.Gameplay.Units.Payloads;
using Assets.ViewModel.Base.Common.Contextes;
using Assets.ViewModel.Base.Common.Contextes.Core;
using Assets.ViewModel.Base.Common.Navigation;
using Assets.ViewModel.Base.Forms.TroopsSending;
using Assets.ViewModel.Base.TDR.Popups;
using UnityEngine;

namespace Assets.ViewModel.Base.Forms.SendTroops
{
    /// <summary>
    /// Весь контекст order'а: флаги для формы, повреждения,
    /// списки доступных к отправке труппов, выбранные войска, общее количество войск, выбранное количество
    /// информация о герое в каждом секторе.
    /// </summary>
    public class TroopsContextTdr : SimpleContext, ISettableContext2<TroopsContextTdr.InitialState>
    {
        #region initial state
        
        /// <summary>
        /// Parameters passed to Set; Update reads them on every refresh, so changing a field after
        /// Set changes the next Update's result.
        /// </summary>
        public class InitialState
        {
            public long OwnerId;
            public long TargetId;
            public MapObjectTypeId MapObjectType;
            public BaseSTModeConfigurator ModeConfigurator;
            public long TroopsOwnerId;
            public TroopsOrderId OrderId;
            public bool RefreshSelection;
            public TroopsFilterCategories FilterCategories;
            public long? RequestId;
            /// <summary>
            /// Map from troop type id to count; used as the sector list unchanged when OrderId is
            /// HeroSquadReview.
            /// </summary>
            public Dictionary<int, long> SelectedSquadSectorTroops;
            public Dictionary<int, long> SelectedSquadBunkerTroops;
            /// <summary>
            /// Troops already taken elsewhere; Update subtracts them from the available lists and
            /// drops any type whose count falls to zero or below.
            /// </summary>
            public Dictionary<int, long> OccupiedSectorTroops;
            public Dictionary<int, long> OccupiedBunkerTroops;
            /// <summary>
            /// When set and the order is not HeroSquadReview, Update reads sector troops and losses
            /// from hero squad loss data instead of the filter.
            /// </summary>
            public BattleResult.HeroBattleInfo BattleResultHeroInfo;
        }

        #endregion

        /// <summary>
        /// In BattleReport mode, the presence of this type id in sector troops switches the sector
        /// block to the formed-squad layout and hides the hero. In preview, its sector and bunker
        /// counts are taken back out after hero squad troops are merged in.
        /// </summary>
        private const int UnitInCapsuleTypeId = 9300;

        private BaseSTModeConfigurator _modeConfigurator;
        private InitialState _initialState;
        /// <summary>
        /// Raised with a freshly read user context after each selection change, after a hero block
        /// checkbox change and after a squad clear.
        /// </summary>
        public Action<UserReadContext> OnSelectionChanged;
        /// <summary>
        /// Raised with the focused cell's kind when its count changes by hand, and with All when
        /// the bunker toggle is switched on.
        /// </summary>
        public Action<TroopsKindId> OnSelectionChangedManually;
        /// <summary>
        /// Filled by Update only in Review mode with an emitter filter category or in Return mode,
        /// and null otherwise. Sector troops receive it, and preview battle parameters merge it in.
        /// </summary>
        private Dictionary<int, long> _heroSquadsTroops;

        public readonly TroopsBattlePrametersContext BattlesParameters = new TroopsBattlePrametersContext();
        public readonly SendTroopsHeroBlockContext HeroStateBlock = new SendTroopsHeroBlockContext();
        public readonly BoolProperty ShowBunkerCheckbox = new BoolProperty();
        /// <summary>
        /// Starts true. While it is false, Update hides the bunker group, and
        /// SelectTroops/UnselectTroops leave bunker selections alone.
        /// </summary>
        public readonly BoolProperty UseBunkerTroops = new BoolProperty(true);
        public readonly TroopsGroupsContext SectorTroops = new TroopsGroupsContext();
        public readonly TroopsGroupsContext BunkerTroops = new TroopsGroupsContext();
        public readonly BoolProperty BunkerTroopsVisibility = new BoolProperty();
        public readonly BoolProperty SectorTroopsVisibility = new BoolProperty();
        /// <summary>
        /// The input box and the slider mirror each other: an input change is forwarded to the
        /// slider, and the slider handler validates the value and writes it back to the input.
        /// </summary>
        public readonly IntProperty InputSelectorValue = new IntProperty();
        public readonly DoubleProperty SliderSelectorValue = new DoubleProperty();
        
        /// <summary>
        /// Bounds handed to the calculator popup; MaxCount is the limit for the focused cell and is
        /// 0 when no cell is focused.
        /// </summary>
        public readonly IntProperty MinCount = new IntProperty();
        public readonly IntProperty MaxCount = new IntProperty();
        
        /// <summary>
        /// Starts as an empty cell rather than null; it becomes null after DefocusSelectedCell or
        /// when a group reports focus on null, and null means nothing is focused.
        /// </summary>
        private TroopCellContext _selectedCell = new TroopCellContext();

        /// <summary>
        /// Stores the state and configures the hero block; in Return mode the squad-clear and
        /// form-state callbacks are not attached.
        /// </summary>
        public void Set(UserReadContext user, InitialState state)
        {
            _initialState = state;
            _modeConfigurator = state.ModeConfigurator;
            HeroStateBlock.SetModeConfigurator(_modeConfigurator);
            // The checkbox value is ignored; any change just re-raises OnSelectionChanged.
            HeroStateBlock.SetOnCheckboxChangeCallback(dummy => RefreshSelection());

            if (_modeConfigurator.GetModeType != BaseSTModeConfigurator.ModeType.Return)
            {
                HeroStateBlock.SetOnSquadClearCallback(RefreshSelection);
                HeroStateBlock.SetFillSendTroopsFormStateCallback(SetSendTroopsFormState);
            }
            // A negative TargetId addresses a location note by its absolute value, e.g. TargetId
            // -42 looks up note 42.
            var hexId = (int) Mathf.Abs(state.TargetId);
            // Sending is blocked only if all four hold: the id is negative, the note exists, it is
            // a wonder, and the hero level is below the static minimum.
            HeroStateBlock.IsSeUnableToSend = state.TargetId < 0
                                              && AppModel.LocationNotes.Contains(hexId)
                                              && AppModel.LocationNotes[hexId].IsWonder
                                              && user.Hero.Level < StaticData.Current.MinHeroLevelToMoveToWonder;
            
            ShowBunkerCheckbox.Set(_modeConfigurator.NeedToShowBunkerCheckbox());
            BunkerTroopsVisibility.Set(_modeConfigurator.IsBunkerTroopsVisible());
            SectorTroopsVisibility.Set(_modeConfigurator.IsSectorTroopsVisible());

            BattlesParameters.Set(state.TargetId, state.MapObjectType);
            
            // Clears focus, the slider and all group and hero selections before anything else
            // reads them.
            if (state.RefreshSelection)
            {
                ResetSelections();
            }
            // Re-applies the selections the groups currently report and recomputes capacity as
            // their sum, e.g. 30 sector plus 20 bunker gives 50; if both are empty, SelectTroops
            // resets selections instead.
            if (_modeConfigurator.GetModeType == BaseSTModeConfigurator.ModeType.SquadCreation)
            {
                SelectTroops(SectorTroops.GetSelectedTroops(false), BunkerTroops.GetSelectedTroops(false));
                HeroStateBlock.SelectedSquadCapacity = SendTroopsHelper.CalculateCount(SectorTroops.GetSelectedTroops(false))
                                                       + SendTroopsHelper.CalculateCount(BunkerTroops.GetSelectedTroops(false));
            }
            
            // Both groups share one focus handler, so focusing a cell in one group unfocuses the
            // previous cell in either group.
            SectorTroops.OnCellFocused = OnTroopCellFocused;
            BunkerTroops.OnCellFocused = OnTroopCellFocused;
        }
        
        /// <summary>
        /// Rebuilds both troop lists and everything derived from them; call after Set, since it
        /// reads the stored state and configurator.
        /// </summary>
        public void Update(UserReadContext user)
        {
            Dictionary<int, long> sectorTroops = null;
            Dictionary<int, long> lostTroops = null;

            // Sector troops come from one of three sources: the stored squad for HeroSquadReview,
            // the filter normally, or hero squad loss data when a battle result is given.
            if (_modeConfigurator.IsSectorTroopsVisible())
            {
                if (_initialState.OrderId == TroopsOrderId.HeroSquadReview)
                {
                    sectorTroops = _initialState.SelectedSquadSectorTroops;
                }
                else if (_initialState.BattleResultHeroInfo == null)
                {
                    // OnlyHeroSquad is null in Return mode, true in HeroSquadReview mode and false
                    // otherwise; WithoutHeroSquad is true only in Return mode.
                    sectorTroops = TroopsFilterHelper.GetFilteredTroops(user, _initialState.FilterCategories,
                        new TroopsFilterHelper.FilterSettings
                        {
                            OwnerId = _initialState.OwnerId,
                            TargetId = _initialState.TargetId,
                            MapObjTypeId = _initialState.MapObjectType,
                            MessageId = _initialState.RequestId,
                            OnlyHeroSquad = _modeConfigurator.GetModeType == BaseSTModeConfigurator.ModeType.Return ? (bool?) null : _modeConfigurator.GetModeType == BaseSTModeConfigurator.ModeType.HeroSquadReview,
                            WithoutHeroSquad = _modeConfigurator.GetModeType == BaseSTModeConfigurator.ModeType.Return ? true : (bool?) null,
                        });
                }
                else
                {
                    // A missing RequestId falls back to 0; this call also fills lostTroops, which
                    // stays null on the other paths.
                    TroopsFilterHelper.GetHeroSquadLossesData(user, _initialState.RequestId.GetValueOrDefault(), out sectorTroops, out lostTroops);
                }
            }
            // Bunker visibility is recomputed on each Update from the mode and the toggle, but the
            // bunker list is still fetched whenever the mode shows bunker troops.
            BunkerTroopsVisibility.Set(_modeConfigurator.IsBunkerTroopsVisible() && UseBunkerTroops);
            var bunkerTroops = _modeConfigurator.IsBunkerTroopsVisible()
                ? TroopsFilterHelper.GetFilteredTroops(user,
                    TroopsFilterCategories.ThisUserInBunker)
                : null;

            // Intelligence orders keep only Recon kinds, while squad creation removes them; both
            // helpers pass null lists through.
            if (_initialState.OrderId == TroopsOrderId.Intelligence)
            {
                sectorTroops = FilterReconTroops(sectorTroops, true);
                bunkerTroops = FilterReconTroops(bunkerTroops, true);
            }

            if (_modeConfigurator.GetModeType == BaseSTModeConfigurator.ModeType.SquadCreation)
            {
                sectorTroops = FilterReconTroops(sectorTroops, false);
                bunkerTroops = FilterReconTroops(bunkerTroops, false);
            }

            // For example, 100 available minus 30 occupied leaves 70, and 30 minus 30 removes the
            // type.
            sectorTroops = SubtractCollections(sectorTroops, _initialState.OccupiedSectorTroops);
            bunkerTroops = SubtractCollections(bunkerTroops, _initialState.OccupiedBunkerTroops);

            // Except for Return orders, troops already in the hero squad are removed so they are
            // not offered twice.
            if (_initialState.OrderId != TroopsOrderId.Return)
            {
                sectorTroops = SubtractCollections(sectorTroops, HeroStateBlock.SquadSectorTroops);
                bunkerTroops = SubtractCollections(bunkerTroops, HeroStateBlock.SquadBunkerTroops);
            }

            // Both branches load only hero squad troops with the same settings; Return also hands
            // them to the hero block.
            if (_modeConfigurator.GetModeType == BaseSTModeConfigurator.ModeType.Review
                && (_initialState.FilterCategories == TroopsFilterCategories.AllUnitsInEmitter ||
                    _initialState.FilterCategories == TroopsFilterCategories.AllyUnitInEmitter))
            {
                _heroSquadsTroops = TroopsFilterHelper.GetFilteredTroops(user,
                    _initialState.FilterCategories,
                    new TroopsFilterHelper.FilterSettings
                    {
                        OwnerId = _initialState.OwnerId,
                        TargetId = _initialState.TargetId,
                        MapObjTypeId = _initialState.MapObjectType,
                        MessageId = _initialState.RequestId,
                        OnlyHeroSquad = true,
                        WithoutHeroSquad = false
                    });
            }
            else if (_modeConfigurator.GetModeType == BaseSTModeConfigurator.ModeType.Return)
            {
                _heroSquadsTroops = TroopsFilterHelper.GetFilteredTroops(user,
                    _initialState.FilterCategories,
                    new TroopsFilterHelper.FilterSettings
                    {
                        OwnerId = _initialState.OwnerId,
                        TargetId = _initialState.TargetId,
                        MapObjTypeId = _initialState.MapObjectType,
                        MessageId = _initialState.RequestId,
                        OnlyHeroSquad = true,
                        WithoutHeroSquad = false
                    });

                HeroStateBlock.InitHeroSquadInReturnForm(_heroSquadsTroops, _initialState.OwnerId);
            }
            else
            {
                _heroSquadsTroops = null;
            }

            // Groups are loaded first because strategy grouping, focusing, selection refresh and
            // battle parameters all read the group contents.
            UpdateSectorTroops(user, sectorTroops, lostTroops);
            UpdateBunkerTroops(user, bunkerTroops);
            UpdateStrategGroup();
            FocusNearestCell(_initialState.OrderId);
            SectorTroops.UpdateSelection();
            BunkerTroops.UpdateSelection();

            // In hero squad review the sector group is shown read-only.
            if (_modeConfigurator.GetModeType == BaseSTModeConfigurator.ModeType.HeroSquadReview)
            {
                SectorTroops.SetViewMode();
            }

            UpdateBattleParameters(user);
        }

        /// <summary>
        /// Returns a new dictionary keeping only entries whose kind, looked up in static data, is
        /// Recon when relationToRecons is true, or is not Recon when it is false.
        /// </summary>
        private Dictionary<int, long> FilterReconTroops(Dictionary<int, long> source, bool relationToRecons)
        {
            if (source == null)
                return null;

            Func<TroopsKindId, bool> reconRelationFunc = kindId => relationToRecons ? kindId == TroopsKindId.Recon : kindId != TroopsKindId.Recon;

            return source.Where(t => reconRelationFunc(StaticData.GetObjectType(t.Key).TroopsInfo.KindId)).ToDictionary(x => x.Key, x => x.Value);
        }

        /// <summary>
        /// The ContainsKey check runs only in BattleReport mode, because the &amp;&amp; stops
        /// evaluating first.
        /// </summary>
        private void UpdateSectorTroops(UserReadContext user, Dictionary<int, long> sectorTroops,
            Dictionary<int, long> lostTroops)
        {
            var sectorTroopsContainsVision = _modeConfigurator.GetModeType == BaseSTModeConfigurator.ModeType.BattleReport
                && sectorTroops.ContainsKey(UnitInCapsuleTypeId);
            // The formed-squad layout is used for the vision case or hero squad review, and the
            // hero is also hidden in Return mode.
            var showSectorTroopsFormedBlock = sectorTroopsContainsVision
                                              || _modeConfigurator.GetModeType == BaseSTModeConfigurator.ModeType.HeroSquadReview;
            var hideHeroSquad = _modeConfigurator.GetModeType == BaseSTModeConfigurator.ModeType.Return
                                || _modeConfigurator.GetModeType == BaseSTModeConfigurator.ModeType.HeroSquadReview
                                || sectorTroopsContainsVision;
            SectorTroops.Set(user, new TroopsGroupsContext.State
            {
                TroopsCountByType = sectorTroops,
                Title = SendTroopsHelper.GetSectorTroopsFrameTitle(_initialState.FilterCategories),
                FilterCategories = _initialState.FilterCategories,
                OwnerId = _initialState.TroopsOwnerId,
                HeroShownOutsideTroops = _modeConfigurator.IsHeroShownOutsideTroopsGroups(),
                BattleResultHeroInfo = _initialState.BattleResultHeroInfo,
                LostTroops = lostTroops,
                IsFormedHeroSquad = showSectorTroopsFormedBlock,
                HeroSquadsTroops = _heroSquadsTroops,
                LocationId = _initialState.TargetId,
                HideHero = hideHeroSquad,
                IsMonsterAttack = _initialState.OrderId == TroopsOrderId.MonsterAttack,
                IsSquadCreation = _modeConfigurator.GetModeType == BaseSTModeConfigurator.ModeType.SquadCreation
            });
        }

        /// <summary>
        /// The bunker group always uses the ThisUserInBunker category and a fixed localisation key
        /// as its title.
        /// </summary>
        private void UpdateBunkerTroops(UserReadContext user, Dictionary<int, long> bunkerTroops)
        {
            BunkerTroops.Set(user, new TroopsGroupsContext.State
            {
                TroopsCountByType = bunkerTroops,
                Title = "form-formCommandCenter_tabMySector_bunker_control",
                FilterCategories = TroopsFilterCategories.ThisUserInBunker,
                OwnerId = _initialState.TroopsOwnerId,
                HeroShownOutsideTroops = _modeConfigurator.IsHeroShownOutsideTroopsGroups()
            });
        }

        /// <summary>
        /// Hero block callback that passes the current sector and bunker selections on as occupied
        /// troops for the next form's state.
        /// </summary>
        private void SetSendTroopsFormState(SendTroopsContext.State state)
        {
            state.OccupiedSectorTroops = SectorTroops.GetSelectedTroops(false);
            state.OccupiedBunkerTroops = BunkerTroops.GetSelectedTroops(false);
        }

        #region SimpleContext

        /// <summary>
        /// Subscriptions must stay paired with OnDisabled, or re-enabling would attach the handlers
        /// twice.
        /// </summary>
        protected override void OnEnabled()
        {
            UseBunkerTroops.OnChange += UseBunkerTroopsChanged;
            InputSelectorValue.OnChange += InputSelectorChanged;
            SliderSelectorValue.OnChange += SliderSelectorChanged;
        }

        protected override void OnDisabled()
        {
            UseBunkerTroops.OnChange -= UseBunkerTroopsChanged;
            InputSelectorValue.OnChange -= InputSelectorChanged;
            SliderSelectorValue.OnChange -= SliderSelectorChanged;
        }

        #endregion

        #region HELPERS

        /// <summary>
        /// Switching off unselects every bunker troop, which also lowers squad capacity in squad
        /// creation; switching on only notifies with All.
        /// </summary>
        private void UseBunkerTroopsChanged()
        {
            if (!UseBunkerTroops)
            {
                UnselectBunkerTroops(TroopsKindId.All);
            }
            if (UseBunkerTroops && OnSelectionChangedManually != null)
            {
                OnSelectionChangedManually(TroopsKindId.All);
            }
        }
        /// <summary>
        /// Returns deleteFrom itself when either argument is null, otherwise a new dictionary. For
        /// example, {1:100, 2:5} minus {2:5, 3:7} gives {1:100}; keys missing from deleteFrom are
        /// ignored.
        /// </summary>
        private Dictionary<int, long> SubtractCollections(Dictionary<int, long> deleteFrom, Dictionary<int, long> toDelete)
        {
            if (deleteFrom == null || toDelete == null) return deleteFrom;
            var result = deleteFrom.ToDictionary(s => s.Key, s => s.Value);
            for (int i = 0; i < toDelete.Count; ++i)
            {
                var troop = toDelete.ElementAt(i);
                if (result.ContainsKey(troop.Key))
                {
                    result[troop.Key] -= troop.Value;
                    if (result[troop.Key] <= 0) result.Remove(troop.Key);
                }
            }
            return result;
        }

        /// <summary>
        /// Only notifies listeners; unlike SelectionChanged, it does not touch the slider or
        /// strategy grouping.
        /// </summary>
        private void RefreshSelection()
        {
            if (OnSelectionChanged == null) return;
            
            // The user context is disposed as soon as the callback returns, so listeners must not
            // keep it.
            using (var user = AppModel.ReadUserOrUseCurrent())
            {
                OnSelectionChanged(user);
            }
        }

        /// <summary>
        /// True when either group reports attack troops; the defense and recon checks below follow
        /// the same pattern.
        /// </summary>
        public bool HasAttackTroops()
        {
            return SectorTroops.HasAttackTroops() || BunkerTroops.HasAttackTroops();
        }

        public bool HasDefenseTroops()
        {
            return SectorTroops.HasDefenseTroops() || BunkerTroops.HasDefenseTroops();
        }

        public bool HasReconTroops()
        {
            return SectorTroops.HasReconTroops() || BunkerTroops.HasReconTroops();
        }
        
        /// <summary>
        /// Selects by kind in the sector group, and in the bunker group only while the bunker
        /// toggle is on.
        /// </summary>
        public void SelectTroops(TroopsKindId kindId)
        {
            SectorTroops.SelectTroops(kindId);
            if (UseBunkerTroops)
            {
                BunkerTroops.SelectTroops(kindId);
            }
            SelectionChanged();
        }

        /// <summary>
        /// Applies exact per-type selections; when both dictionaries are null or empty it fully
        /// resets instead of just notifying.
        /// </summary>
        public void SelectTroops(Dictionary<int, long> sectorTroops, Dictionary<int, long> bunkerTroops)
        {
            var wasSelection = false;
            if (sectorTroops != null && sectorTroops.Count > 0)
            {
                SectorTroops.SelectTroops(sectorTroops);
                wasSelection = true;
            }
            if (bunkerTroops != null && bunkerTroops.Count > 0)
            {
                BunkerTroops.SelectTroops(bunkerTroops);
                wasSelection = true;
            }
            if (wasSelection)
            {
                SelectionChanged();
            }
            else
            {
                ResetSelections();
            }
        }

        /// <summary>
        /// Mirrors SelectTroops by kind, touching the bunker group only while the bunker toggle is
        /// on.
        /// </summary>
        public void UnselectTroops(TroopsKindId kindId)
        {
            SectorTroops.UnselectTroops(kindId);
            if (UseBunkerTroops)
            {
                BunkerTroops.UnselectTroops(kindId);
            }
            SelectionChanged();
        }

        /// <summary>
        /// In squad creation, capacity first drops by the whole bunker selection, whatever kind is
        /// passed; e.g. capacity 50 with 20 bunker troops selected becomes 30.
        /// </summary>
        public void UnselectBunkerTroops(TroopsKindId kindId)
        {
            if (_modeConfigurator.GetModeType == BaseSTModeConfigurator.ModeType.SquadCreation)
            {
                HeroStateBlock.SelectedSquadCapacity -= (int) BunkerTroops.GetSelectedTroops(false).Sum(pair => pair.Value);
            }
            BunkerTroops.UnselectTroops(kindId);
            // If a bunker group's focused type matches the focused cell's type, the focus is
            // cleared, because that cell's count was just unselected.
            if (BunkerTroops.TroopsGroups.Any(troopGroup =>
            {
                var typeId = troopGroup.GetFocusedTypeId();
                return typeId.HasValue && _selectedCell.Type.Value == typeId.Value;
            }))
            {
                DefocusSelectedCell();
            }
            SelectionChanged();
        }

        /// <summary>
        /// After this, slider syncing sees no cell and sets the maximum and value to 0.
        /// </summary>
        public void DefocusSelectedCell()
        {
            if (_selectedCell != null)
            {
                _selectedCell.IsFocused.Set(false);
            }
            _selectedCell = null;
        }
        
        /// <summary>
        /// Defocusing comes first, so the slider sync inside UnselectAll finds no cell and zeroes
        /// the slider.
        /// </summary>
        public void ResetSelections()
        {
            
            DefocusSelectedCell();
            SliderSelectorValue.Set(0);
            UnselectAll();
            HeroStateBlock.UnselectHero();
        }

        /// <summary>
        /// Delegates to both groups; the bunker group is reverted even when the bunker toggle is
        /// off.
        /// </summary>
        public void RevertHeroSquadSelectionChanges()
        {
            SectorTroops.RevertHeroSquadSelectionChanges();
            BunkerTroops.RevertHeroSquadSelectionChanges();
        }

        /// <summary>
        /// Clears the three concrete kinds in both groups whatever the bunker toggle says, then
        /// raises a single change notification.
        /// </summary>
        public void UnselectAll()
        {
            SectorTroops.UnselectTroops(TroopsKindId.Attacking);
            SectorTroops.UnselectTroops(TroopsKindId.Defensive);
            SectorTroops.UnselectTroops(TroopsKindId.Recon);
            BunkerTroops.UnselectTroops(TroopsKindId.Attacking);
            BunkerTroops.UnselectTroops(TroopsKindId.Defensive);
            BunkerTroops.UnselectTroops(TroopsKindId.Recon);
            SelectionChanged();
        }

        /// <summary>
        /// The order is notify, then sync the slider to the focused cell, then recompute strategy
        /// grouping from the new selections.
        /// </summary>
        private void SelectionChanged()
        {
            if (OnSelectionChanged != null)
            {
                using (var user = AppModel.ReadUserOrUseCurrent())
                {
                    OnSelectionChanged(user);
                }
            }
            UpdateSliderSelectedValue();
            UpdateStrategGroup();
        }

        /// <summary>
        /// Вызывается только при ручном выборе войск
        /// </summary>
        private void SelectionChangedManually(int currentCount, int prevCount)
        {
            // Notifies only when the count actually changed, passing the focused cell's kind.
            if (currentCount != prevCount && OnSelectionChangedManually != null)
            {
                OnSelectionChangedManually((TroopsKindId) _selectedCell.TroopKind.Value);
            }
            // Each group is told the other group's non-strategy selections so the two stay
            // consistent.
            SectorTroops.OnNonStrategSelected(BunkerTroops.GetSelectedTroops(false));
            BunkerTroops.OnNonStrategSelected(SectorTroops.GetSelectedTroops(false)); 
            
            // For a strategy-group cell, the merged selected count of its type across both groups,
            // e.g. 10 sector and 5 bunker, is pushed to both groups.
            if (_selectedCell == null
                || !_selectedCell.IsInStrategyGroup.Value)
                return;

            var allTroops = SendTroopsHelper.MergeTroops(SectorTroops.GetSelectedTroops(true),
                                                         BunkerTroops.GetSelectedTroops(true));
            long count;
            allTroops.TryGetValue(_selectedCell.Type, out count);
            SectorTroops.OnStrategSelected(_selectedCell.TroopType.Value, count);
            BunkerTroops.OnStrategSelected(_selectedCell.TroopType.Value, count);
        }

        /// <summary>
        /// Same cross-group update as after a manual change, but for all selected types at once,
        /// keyed by their static object type.
        /// </summary>
        private void UpdateStrategGroup()
        {
            SectorTroops.OnNonStrategSelected(BunkerTroops.GetSelectedTroops(false));
            BunkerTroops.OnNonStrategSelected(SectorTroops.GetSelectedTroops(false));

            var allTroops = SendTroopsHelper.MergeTroops(SectorTroops.GetSelectedTroops(true),
                                                         BunkerTroops.GetSelectedTroops(true));
            var allTroopsById = allTroops.ToDictionary(p => StaticData.GetObjectType(p.Key),
                                                       p => p.Value);
            SectorTroops.OnStrategSelected(allTroopsById);
            BunkerTroops.OnStrategSelected(allTroopsById);
        }
        
        /// <summary>
        /// Preview modes use every troop in both groups plus hero squad troops; other modes use the
        /// current selections plus the hero block's sector and bunker summaries.
        /// </summary>
        private void UpdateBattleParameters(UserReadContext user)
        {
            var bunkerEmpty = false;
            Dictionary<int, long> sectorAndBunkerTroops;
            Dictionary<int, long> sectorAndBunkerHeroTroops = null;

            if (_modeConfigurator.IsPreviewMode())
            {
                var sectorTroops = SectorTroops.GetAllTroops();
                var bunkerTroops = BunkerTroops.GetAllTroops();
                sectorAndBunkerTroops = SendTroopsHelper.MergeTroops(sectorTroops, bunkerTroops);
                
                if (_heroSquadsTroops != null)
                {
                    sectorAndBunkerTroops = SendTroopsHelper.MergeTroops(sectorAndBunkerTroops, _heroSquadsTroops);

                    if (sectorTroops.ContainsKey(UnitInCapsuleTypeId))
                    {
                        sectorAndBunkerTroops[UnitInCapsuleTypeId] -= sectorTroops[UnitInCapsuleTypeId];
                    }
                    if (bunkerTroops.ContainsKey(UnitInCapsuleTypeId))
                    {
                        sectorAndBunkerTroops[UnitInCapsuleTypeId] -= bunkerTroops[UnitInCapsuleTypeId];
                    }
                }
            }
            else
            {
                var sectorTroops = SectorTroops.GetSelectedTroops(false);
                var sectorHeroTroops = HeroStateBlock.GetSectorTroopsSummary();
                var bunkerTroops = BunkerTroops.GetSelectedTroops(false);
                var bunkerHeroTroops = HeroStateBlock.GetBunkerTroopsSummary();

                sectorAndBunkerTroops = SendTroopsHelper.MergeTroops(sectorTroops, bunkerTroops);
                sectorAndBunkerHeroTroops = SendTroopsHelper.MergeTroops(sectorHeroTroops, bunkerHeroTroops);
                bunkerEmpty = bunkerTroops.AotAny() || bunkerHeroTroops.AotAny();
            }
            var payloadTroops = new TroopsPayload {Order = _initialState.OrderId};

            // With a hero squad, everything goes into HeroSquad and Troops is left unset;
            // otherwise hero troops, which are null in preview, go into a separate HeroSquad only
            // when present.
            if (_initialState.ModeConfigurator.UseHeroSquad())
            {
                var allTroops = SendTroopsHelper.MergeTroops(sectorAndBunkerTroops, sectorAndBunkerHeroTroops);
                payloadTroops.HeroSquad = new HeroSquad {Troops = new Troops {CountByType = allTroops}};
            }
            else
            {
                payloadTroops.Troops = new Troops {CountByType = sectorAndBunkerTroops};
                if (sectorAndBunkerHeroTroops != null)
                {
                    payloadTroops.HeroSquad = new HeroSquad { Troops = new Troops { CountByType = sectorAndBunkerHeroTroops } };
                }
            }
            BattlesParameters.RefreshParameters(user, payloadTroops, _initialState.OwnerId, bunkerEmpty);
        }

        #region selected cell

        /// <summary>
        /// Unfocuses the previous cell if it differs; the hero block's battle parameters are
        /// refreshed only when focus moves to a new type or from nothing to a cell.
        /// </summary>
        public void OnTroopCellFocused(TroopCellContext selectedCell)
        {
            if (_selectedCell != null && _selectedCell != selectedCell)
            {
                _selectedCell.IsFocused.Set(false);
            }
            var needToUpdateHeroSquadBattleParameters = false;
            if (selectedCell != null && _selectedCell != null)
            {
                if (_selectedCell.Type.Value != selectedCell.Type.Value)
                {
                    needToUpdateHeroSquadBattleParameters = true;
                }
            }
            else if (_selectedCell == null && selectedCell != null)
            {
                needToUpdateHeroSquadBattleParameters = true;
            }
            _selectedCell = selectedCell;
            if (needToUpdateHeroSquadBattleParameters)
            {
                HeroStateBlock.SetSelectedTroopBattleParameters(selectedCell.Type.Value);    
            }
            // A null focus zeroes MaxCount and skips syncing the slider.
            if (_selectedCell == null)
            {
                MaxCount.Set(0);
                return;
            }
            UpdateSliderSelectedValue();
        }

        /// <summary>
        /// Does nothing for hero squad review or when a cell is already focused; the target kind
        /// comes from the order and defaults to Attacking.
        /// </summary>
        private void FocusNearestCell(TroopsOrderId order)
        {
            if (order == TroopsOrderId.HeroSquadReview)
            {
                return;
            }
            var groupKind = TroopsKindId.Attacking;
            switch (order)
            {
                case TroopsOrderId.Robbery:
                case TroopsOrderId.Occupation:
                    groupKind = TroopsKindId.Attacking;
                    break;
                case TroopsOrderId.Reinforcement:
                    groupKind = TroopsKindId.Defensive;
                    break;
                case TroopsOrderId.Intelligence:
                    groupKind = TroopsKindId.Recon;
                    break;
            }

            if (_selectedCell == null
                || _selectedCell != null && !_selectedCell.IsFocused.Value)
            {
                // Tries sector then bunker with true, then sector then bunker with false, stopping
                // at the first success; hidden groups are skipped.
                var isFocused = false;
                if (SectorTroopsVisibility)
                {
                    isFocused = SectorTroops.FocusNearestCell(groupKind, true);   
                }
                if (!isFocused && BunkerTroopsVisibility)
                {
                    isFocused = BunkerTroops.FocusNearestCell(groupKind, true);
                }
                if (!isFocused && SectorTroopsVisibility)
                {
                    isFocused = SectorTroops.FocusNearestCell(groupKind, false);
                }
                if (!isFocused && BunkerTroopsVisibility)
                {
                    BunkerTroops.FocusNearestCell(groupKind, false);
                }    
            }
        }

        #endregion

        #region selector handlers

        /// <summary>
        /// Typed values are routed through the slider, so they pass the same range check and
        /// capacity update.
        /// </summary>
        protected void InputSelectorChanged()
        {
            SliderSelectorValue.Set(InputSelectorValue.Value);
        }

        /// <summary>
        /// Rounds the slider value, e.g. 12.6 becomes 13; values above MaxCount or below zero are
        /// ignored and change nothing.
        /// </summary>
        protected void SliderSelectorChanged()
        {
            var selectedCount = (int) Math.Round(SliderSelectorValue.Value);
            if (selectedCount > MaxCount.Value || selectedCount < 0)
            {
                return;
            }
            var prevCount = InputSelectorValue.Value;
            InputSelectorValue.Set(selectedCount);

            // With no focused cell, only the input box is updated.
            if (_selectedCell == null)
            {
                return;
            }

            // Swaps this cell's previous count for the new one in the capacity, e.g. 50 minus 10
            // plus 15 gives 55.
            if (_modeConfigurator.GetModeType == BaseSTModeConfigurator.ModeType.SquadCreation)
            {
                var currentSelectedCapacity = HeroStateBlock.SelectedSquadCapacity - prevCount;
                HeroStateBlock.SelectedSquadCapacity = currentSelectedCapacity + selectedCount;
            }
            _selectedCell.SetSelectedCount(selectedCount);
            SelectionChangedManually(selectedCount, prevCount);
        }

        /// <summary>
        /// The limit is the cell's total count; in squad creation it is capped by the hero's
        /// squad-size stat minus the other selections, e.g. size 100, others 70 and total 50 gives
        /// 30.
        /// </summary>
        private int CalculatePossibleMaxTroopCount()
        {
            var possibleMax = (int) _selectedCell.TotalCount.Value;
            if (_modeConfigurator.GetModeType != BaseSTModeConfigurator.ModeType.SquadCreation)
            {
                return possibleMax;
            }

            var alreadySelectedTroops = GetAlreadySelectedTroopsExceptCurrentCount();
            int heroSquadSize;
            using (var user = AppModel.ReadUserOrUseCurrent())
            {
                heroSquadSize = (int) user.EntityEffects.HeroGetCharacteristic(EntityStatKindId.HeroSquadSize);
            }

            if (alreadySelectedTroops + possibleMax > heroSquadSize)
            {
                possibleMax = heroSquadSize - alreadySelectedTroops;
            }
            return possibleMax;
        }

        /// <summary>
        /// Sum of both groups' selections minus the focused cell's own, e.g. 40 plus 20 minus 15
        /// gives 45.
        /// </summary>
        private int GetAlreadySelectedTroopsExceptCurrentCount()
        {
            return SendTroopsHelper.CalculateCount(SectorTroops.GetSelectedTroops(false))
                                + SendTroopsHelper.CalculateCount(BunkerTroops.GetSelectedTroops(false))
                                - (int) _selectedCell.SelectedCount.Value;
        }

        /// <summary>
        /// With no focused cell, the maximum and slider are zeroed; otherwise they are loaded from
        /// the focused cell.
        /// </summary>
        private void UpdateSliderSelectedValue()
        {
            if (_selectedCell == null)
            {
                MaxCount.Set(0);
                SliderSelectorValue.Set(0);
                return;
            }
            if (GetAlreadySelectedTroopsExceptCurrentCount() < 0)
            {
                HeroStateBlock.SelectedSquadCapacity = 0;
            }
            // MaxCount is set before the slider so the cell's count passes the slider's range
            // check.
            MaxCount.Set(CalculatePossibleMaxTroopCount());
            InputSelectorValue.Set((int) _selectedCell.SelectedCount.Value);
            SliderSelectorValue.Set((int) _selectedCell.SelectedCount.Value);
        }

        /// <summary>
        /// Opens an unsigned single-value calculator bounded by MinCount and MaxCount; the result
        /// comes back through OnCalculatorValueSet.
        /// </summary>
        public void OpenCalculator()
        {
            AppViewModel.Popups.Open(PopupType.CalculatorPopup,
                                     new CalculatorPopupContext.State
                                     {
                                         NeedToUseSignedValues = false,
                                         SimpleValue = true,
                                         OnOkClickAction = OnCalculatorValueSet,
                                         StickToLeft = true,
                                         MinValue = MinCount,
                                         MaxValue = MaxCount
                                     });
        }

        public void OnCalculatorValueSet(CalculatorDataFields data)
        {
            // int.Parse throws on a non-integer field; a parsed value goes through the slider
            // handler and its range check.
            SliderSelectorValue.Set(int.Parse(data.FirstField));
        }

        #endregion
        #endregion

        #region API for buttons

        /// <summary>
        /// Steps the slider by one; a step past MaxCount or below zero is ignored by the slider
        /// handler.
        /// </summary>
        public void Increase()
        {
            SliderSelectorValue.Set(SliderSelectorValue.Value + 1);
        }

        public void Decrease()
        {
            SliderSelectorValue.Set(SliderSelectorValue.Value - 1);
        }

        #endregion
    }
}
