/*
 * Holds the view-model state for the hero block of the troop-sending form: whether the hero joins
 * the squad, the squad split into sector and bunker troop dictionaries, and the hero's displayed
 * state, avatar and capacity. SetModeConfigurator must come first, since Subscribe, Refresh,
 * HasAnySelection and the summaries read the mode without a null check. Refresh turns the user's
 * hero state and the mode into a HeroBlockStates value plus warning text. The fill-squad button
 * opens a second send-troops form in squad-creation mode, and that form hands the chosen troops
 * back through SquadFillingFinished. The summary methods copy the squad and add one hero unit on
 * the side where the hero is.
 */
using Assets.Model.Base;
using Assets.Model.Base.Common.Localization;
using Assets.Model.Base.Gameplay;
using Assets.Model.Base.Gameplay.Common.SceneObjectTypes.Info;
using Assets.Model.Base.Gameplay.Hero;
using Assets.Model.Base.Gameplay.Hero.Data;
using Assets.Model.Base.Gameplay.Static;
using Assets.Model.Base.Gameplay.Troops;
using Assets.Model.Base.Gameplay.Users.Notes;
using Assets.ViewModel.Base.Common.Contextes;
using Assets.ViewModel.Base.Common.Contextes.Core;
using Assets.ViewModel.Base.Common.Misc;
using Assets.Model.Base.Gameplay.EntityEffects.Data;

using System;
using System.Collections.Generic;
using System.Linq;

using UnityEngine;
using Assets.Model.Base.Common.Misc;




namespace Assets.ViewModel.Base.Forms.SendTroops
{
    /// <summary>
    /// Контекст для вьюхи <see cref="Hero.SendTroopsHeroBlock"/>
    /// </summary>
    public class SendTroopsHeroBlockContext : RefreshableContext
    {
        /// <summary>
        /// Written into HeroBlockState by Refresh and ProcessHeroReadinessState; for Dead,
        /// OnMission and SuperEmitter it is also written into StateColorId.
        /// </summary>
        private enum HeroBlockStates
        {
            OnMission, Dead, SuperEmitter, ReadyToSend, SquadFilling, SquadReturning
        }

        protected readonly IntProperty HeroBlockState = new IntProperty();
        protected readonly BoolProperty ShowHeroCheckbox = new BoolProperty();

        /// <summary>
        /// Hero checkbox; while subscribed, each change runs OnCheckboxClick.
        /// </summary>
        protected readonly BoolProperty UseHero = new BoolProperty(false);
        protected readonly IntProperty StateColorId = new IntProperty(0);
        protected readonly StringProperty HeroStateWarning = new StringProperty();
        protected readonly StringProperty HeroUrl = new StringProperty();
        protected readonly StringProperty HeroLevel = new StringProperty();
        protected readonly StringProperty HeroCapacity = new StringProperty();
        /// <summary>
        /// Unit count of the current squad, computed by SetSelectedSquadCapacity and zeroed on
        /// clear or disable.
        /// </summary>
        protected readonly IntProperty SelectedCapacity = new IntProperty();

        /// <summary>
        /// True only in the ToBunker and BunkerReturn modes; Forward sets it false.
        /// </summary>
        protected readonly BoolProperty BunkerManagement = new BoolProperty(false);

        protected readonly StringProperty SelectedTroopAttack = new StringProperty();
        protected readonly StringProperty SelectedTroopDefense = new StringProperty();
        protected readonly StringProperty SelectedTroopCapacity = new StringProperty();

        /// <summary>
        /// Set by the owning form. The checkbox and clear callbacks are invoked null-safely, but
        /// the fill-state callback is invoked directly, so it must be set before the fill-squad
        /// button is used.
        /// </summary>
        private Action<bool> _onHeroUsingChanged;
        private Action<SendTroopsContext.State> _fillSendTroopsFormStateCallback;
        private Action _onSquadClear;
        

        private BaseSTModeConfigurator _modeConfigurator;

        /// <summary>
        /// Several members replace these with the caller's dictionaries by reference, and
        /// ClearSelectedTroops clears them in place, so a clear also empties dictionaries the
        /// caller or the squad form still holds.
        /// </summary>
        private Dictionary<int, long> _squadSectorTroops = new Dictionary<int, long>();
        private Dictionary<int, long> _squadBunkerTroops = new Dictionary<int, long>();

        /// <summary>
        /// Updated only by a non-Return refresh; the summaries use it to decide whether the hero
        /// unit goes into the sector or the bunker list.
        /// </summary>
        private HeroState _currentHeroState;
        /// <summary>
        /// Raised by ClearSelectedTroops and passed as RefreshState to the next squad-filling form,
        /// then lowered once that form is opened.
        /// </summary>
        private bool _resetSelectionOnNextSquadFilling;

        /// <summary>
        /// Id игрока, отправляющего отряд (для игры: лучше всего брать из египедии, т.к. после выбора отряда айдишку поменять нельзя, но могут быть рассинхроны в завершбиттле)
        /// </summary>
        private long? _heroSquadOwnerId;

        /// <summary>
        /// Exposes the live dictionary, not a copy; GetSectorTroopsSummary is the copying accessor.
        /// </summary>
        public Dictionary<int, long> SquadSectorTroops
        {
            get
            {
                return _squadSectorTroops;
            }
        }

        public Dictionary<int, long> SquadBunkerTroops
        {
            get
            {
                return _squadBunkerTroops;
            }
        }

        public int SelectedSquadCapacity
        {
            get
            {
                return this.SelectedCapacity.Value;
            }
            set
            {
                this.SelectedCapacity.Set(value);
            }
        }

        /// <summary>
        /// Read only in Forward mode, where true shows the SuperEmitter warning instead of
        /// ReadyToSend.
        /// </summary>
        public bool IsSeUnableToSend { get; set; }

        /// <summary>
        /// Every mode-dependent branch in this class reads the configurator, so the configurator is
        /// swapped before the context is marked dirty.
        /// </summary>
        public void SetModeConfigurator(BaseSTModeConfigurator modeConfig)
        {
            _modeConfigurator = modeConfig;
            this.MarkAsDirtyAndResubscribe();
        }

        public void SetFillSendTroopsFormStateCallback(Action<SendTroopsContext.State> callback)
        {
            _fillSendTroopsFormStateCallback = callback;
        }

        public void SetOnSquadClearCallback(Action callback)
        {
            _onSquadClear = callback;
        }

        public void SetOnCheckboxChangeCallback(Action<bool> callback)
        {
            _onHeroUsingChanged = callback;
        }

        /// <summary>
        /// Builds a one-unit troop of the given type and asks the user's effects for its hero-squad
        /// attack, defense and capacity bonuses. The stats indexer throws if either kind is missing
        /// from the returned dictionary.
        /// </summary>
        public void SetSelectedTroopBattleParameters(int troopTypeId)
        {
            Dictionary<TroopsKindId, double> stats;
            double totalHeroCapacityBonus;
            // Both values are read inside the using block, so the read context is disposed before
            // formatting.
            using (var user = AppModel.ReadUserOrUseCurrent())
            {
                Troops heroTroop = new Troops(troopTypeId, 1);
                
                stats = user.EntityEffects.CalculateHeroSquadTroopsPowerBonus(heroTroop, true);
                totalHeroCapacityBonus = TroopsParametersHelper.GetTotalHeroResBonusCapacity(user, heroTroop);
            }

            var attackStat = stats[TroopsKindId.Attacking];
            var defenseStat = stats[TroopsKindId.Defensive];

            
            SelectedTroopAttack.Set(ApplyStatFormat(attackStat));
            SelectedTroopDefense.Set(ApplyStatFormat(defenseStat));
            SelectedTroopCapacity.Set(ApplyStatFormat(totalHeroCapacityBonus));
        }

        /// <summary>
        ///  Инициализирует заранее собранный отряд в SendTroopsForm в режиме <see cref="HeroReturnSTModeConfigurator"/>, если в нем участвует герой
        /// </summary>
        /// <param name="heroSquadTroops">Заранее собранный отряд Героя</param>
        /// <param name="heroSquadOwnerId">Владелец Героя и отряда</param>
        public void InitHeroSquadInReturnForm(Dictionary<int, long> heroSquadTroops, long heroSquadOwnerId)
        {
            // The dictionary is kept by reference, and since Refresh fills the owner id only when
            // it is empty, the owner given here wins over the current user.
            _squadSectorTroops = heroSquadTroops;
            _heroSquadOwnerId = heroSquadOwnerId;
        }

        /// <summary>
        /// Проверяет наличие у игрока выбранных юнитов (с учетом юнита, представленного героем в отряде)
        /// </summary>
        public bool HasAnySelection()
        {
            // In Return mode only the hero checkbox counts; squad creation always reports a
            // selection, even with an empty squad.
            switch (_modeConfigurator.GetModeType)
            {
                case BaseSTModeConfigurator.ModeType.Return:
                    return UseHero.Value;
                default:
                    return (this._squadSectorTroops.AotAny() ||
                            this._squadBunkerTroops.AotAny() ||
                            this.UseHero.Value ||
                            _modeConfigurator.GetModeType == BaseSTModeConfigurator.ModeType.SquadCreation);
            }
        }

        public Dictionary<int, long> GetSectorTroopsSummary()
        {
            // In Return mode the prebuilt squad is offered only with the hero, so without it
            // nothing is sent.
            if (_modeConfigurator.GetModeType == BaseSTModeConfigurator.ModeType.Return && !UseHero.Value)
                return new Dictionary<int, long>();
                
            // Copied so that adding the hero unit leaves the stored squad untouched, e.g. {A:10}
            // with the hero in the sector gives {A:10, HeroUnit1:1}; an existing hero entry is not
            // incremented.
            var summary = this.SquadSectorTroops.ToDictionary(s=>s.Key,s=>s.Value);

            if (UseHero.Value && _currentHeroState == HeroState.InSector)
                if (!summary.ContainsKey((int)TroopsTypeId.HeroUnit1))
                    summary.Add((int)TroopsTypeId.HeroUnit1, 1);

            return summary;
        }

        public Dictionary<int, long> GetBunkerTroopsSummary()
        {
            var summary = this.SquadBunkerTroops.ToDictionary(s => s.Key, s => s.Value);

            // Same as the sector summary, but the hero unit is added only while the hero is in the
            // bunker.
            if (UseHero.Value && _currentHeroState == HeroState.InBunker)
                if (!summary.ContainsKey((int)TroopsTypeId.HeroUnit1))
                    summary.Add((int)TroopsTypeId.HeroUnit1, 1);

            return summary;
        }

        public void UnselectHero()
        {
            UseHero.Set(false);
        }

        #region Override
        protected override void Subscribe(UserReadContext user)
        {
            // When the mode hides the checkbox nothing is subscribed, so UseHero changes then
            // don't reach OnCheckboxClick.
            if (!_modeConfigurator.NeedToShowHeroCheckbox())
                return;

            Subscriber.Enable(user.Hero.StatusChanged);

            UseHero.OnChange += this.OnCheckboxClick;
            Subscriber.Enable(user.Troops.OnTroopsChanged);
        }

        protected override void OnDisabled()
        {
            this.UseHero.OnChange -= this.OnCheckboxClick;
            SelectedSquadCapacity = 0;
        }

        protected override void Refresh(UserReadContext user)
        {
            // Defaults the owner to the current user only when InitHeroSquadInReturnForm has not
            // already set one.
            if (!_heroSquadOwnerId.HasValue)
                _heroSquadOwnerId = user.Id;
            
            //возвращение в блиц, где объект viewmodel'и создается в результате боя - поэтому следим за вторым отрядом
            if (_modeConfigurator.GetModeType == BaseSTModeConfigurator.ModeType.Return)
            {
                // Return mode shows the block only for a non-empty prebuilt squad and does not
                // read the hero state, so _currentHeroState keeps its previous value.
                this.ShowHeroCheckbox.Set(this.SquadSectorTroops.Count > 0);
                if (!this.ShowHeroCheckbox.Value)
                    return;
                this.HeroBlockState.Set(HeroBlockStates.SquadReturning);
                UpdateHeroAvatarInfo(user);
                SetSelectedSquadCapacity();
                return;
            }

            _currentHeroState = user.Hero.State;

            // The checkbox is hidden when the mode would send the hero where it already is:
            // BunkerReturn while in the sector, ToBunker while in the bunker; hero states not
            // listed leave every property unchanged.
            switch (_currentHeroState)
            {
                case HeroState.InSector:
                    this.ShowHeroCheckbox.Set(_modeConfigurator.NeedToShowHeroCheckbox() &&
                        !(_modeConfigurator.GetModeType == BaseSTModeConfigurator.ModeType.BunkerReturn));
                    ProcessHeroReadinessState(user);
                    break;
                case HeroState.InBunker:
                    this.ShowHeroCheckbox.Set(_modeConfigurator.NeedToShowHeroCheckbox() &&
                        !(_modeConfigurator.GetModeType == BaseSTModeConfigurator.ModeType.ToBunker));
                    ProcessHeroReadinessState(user);
                    break;
                case HeroState.Dead:
                    this.ShowHeroCheckbox.Set(_modeConfigurator.NeedToShowHeroCheckbox());
                    this.HeroBlockState.Set((int)HeroBlockStates.Dead);
                    this.StateColorId.Set(HeroBlockStates.Dead);
                    this.HeroStateWarning.Set(Localizer.Instance.Localize("forms-hero_cantActivateBecauseOfDeath"));
                    // Unchecks the hero and clears the squad, which also fires the squad-clear
                    // callback and flags the next squad filling for reset.
                    ResetHeroAndSquad();

                    UpdateHeroAvatarInfo(user);
                    break;
                case HeroState.OutOfSector:
                    this.ShowHeroCheckbox.Set(_modeConfigurator.NeedToShowHeroCheckbox());
                    HeroBlockState.Set((int)HeroBlockStates.OnMission);
                    this.StateColorId.Set(HeroBlockStates.OnMission);
                    this.HeroStateWarning.Set(Localizer.Instance.Localize("forms-sendTroops_heroOnAMission_caption"));
                    ResetHeroAndSquad();

                    UpdateHeroAvatarInfo(user);
                    break;
            }
        }

        void ResetHeroAndSquad()
        {
            UseHero.Set(false);
            this.ClearSelectedTroops();
        }

        void ProcessHeroReadinessState(UserReadContext user)
        {
            // The squad-size characteristic is truncated to int before display.
            HeroCapacity.Set((int)user.EntityEffects.HeroGetCharacteristic(EntityStatKindId.HeroSquadSize));
            SetSelectedSquadCapacity();

            // Squad creation ends early, without setting the warning or updating the avatar.
            if (_modeConfigurator.GetModeType == BaseSTModeConfigurator.ModeType.SquadCreation)
            {
                this.HeroBlockState.Set((int)HeroBlockStates.SquadFilling);
                return;
            }
            switch (_modeConfigurator.GetModeType)
            {
                case BaseSTModeConfigurator.ModeType.SquadCreation:
                    this.HeroBlockState.Set((int)HeroBlockStates.SquadFilling);
                    break;
                case BaseSTModeConfigurator.ModeType.Forward:
                    // The warning is formatted with the minimum hero level from static data.
                    if (IsSeUnableToSend)
                    {
                        this.HeroBlockState.Set((int)HeroBlockStates.SuperEmitter);
                        this.StateColorId.Set(HeroBlockStates.SuperEmitter);

                        this.HeroStateWarning.Set(Localizer.Instance.Localize("forms-SendTroops_SECantSendHero", StaticData.Current.MinHeroLevelToMoveToWonder));
                    }
                    else
                    {
                        this.HeroBlockState.Set((int)HeroBlockStates.ReadyToSend);
                        
                    }
                    BunkerManagement.Set(false);
                    UpdateHeroAvatarInfo(user);
                    break;
                case BaseSTModeConfigurator.ModeType.ToBunker:
                case BaseSTModeConfigurator.ModeType.BunkerReturn:
                    this.HeroBlockState.Set((int)HeroBlockStates.ReadyToSend);
                    BunkerManagement.Set(true);
                    UpdateHeroAvatarInfo(user);
                    break;
            }
        }

        /// <summary>
        /// Takes the dictionaries by reference, the same as SquadFillingFinished.
        /// </summary>
        public void OnSquadFillingFinished(Dictionary<int, long> sectorTroops, Dictionary<int, long> bunkerTroops)
        {
            _squadSectorTroops = sectorTroops;
            _squadBunkerTroops = bunkerTroops;
        }
        #endregion

        #region OnClick

        protected void OnCheckboxClick()
        {
            // Outside Return mode, unchecking the hero empties the squad; in Return mode the
            // prebuilt squad is kept so that rechecking restores it.
            if (_modeConfigurator.GetModeType != BaseSTModeConfigurator.ModeType.Return && !UseHero.Value)
                ClearSelectedTroops();
            _onHeroUsingChanged.NullSafeInvoke(UseHero.Value);
            
        }

        protected void OnFillSquadClick()
        {
            // The current dictionaries go to the new form by reference, and its results come back
            // through SquadFillingFinished; the owner callback runs before the form opens, so it
            // can fill in more of the state.
            var state = new SendTroopsContext.State
                            {
                                ModeConfigurator = new SquadCreationModeConfigurator(),
                                SquadFillingFinishedCallback = this.SquadFillingFinished,
                                SquadSectorTroops = _squadSectorTroops,
                                SquadBunkerTroops = _squadBunkerTroops,
                                RefreshState = _resetSelectionOnNextSquadFilling
                            };

            _fillSendTroopsFormStateCallback.Invoke(state);

            AppViewModel.Forms.Open(FormType.SendTroopsForm, state);

            // Lowered after opening, so only the first filling after a clear is asked to refresh.
            _resetSelectionOnNextSquadFilling = false;
        }

        protected void SquadFillingFinished(Dictionary<int, long> sectorTroops, Dictionary<int, long> bunkerTroops)
        {
            _squadSectorTroops = sectorTroops;
            _squadBunkerTroops = bunkerTroops;
        }

        protected void OnHeroStatsButtonClick()
        {
            AppViewModel.Popups.Open(PopupType.SendHeroStatsPopup, null);
        }

        private void OnReviewHeroSquadClick()
        {
            // Nothing happens until the owner id is known, either from InitHeroSquadInReturnForm
            // or from the first Refresh.
            if (!this._heroSquadOwnerId.HasValue)
                return;

            Views.Base.Forms.SendTroopsForm.HeroSquadReview(_heroSquadOwnerId.Value, _squadSectorTroops);
        }
        private static string ApplyStatFormat(double statValue)
        {
            // Zero becomes "0"; other values get a plus sign and one decimal, e.g. 12.345 becomes
            // "+12.3".
            return statValue.Equals(0)
                       ? "0"
                       : string.Format("+{0:F1}", statValue);
        }
        #endregion

        private void UpdateHeroAvatarInfo(UserReadContext user)
        {
            // For the user's own hero the skin and level come from the live hero; for another
            // owner they come from that owner's note, with 1 used when the skin type id or level
            // is missing.
            if (!_heroSquadOwnerId.HasValue || _heroSquadOwnerId.Value == user.Id)
                UpdateHeroAvatarInfo(user.Hero.GetHeroSkinType().UrlSmall, user.Hero.Level);
            else AppModel.UserNotes.GetNoteThenDoAction(
                    _heroSquadOwnerId.Value,
                    note => UpdateHeroAvatarInfo(
                        HeroWrapperReadOnly.GetHeroSkinType(note.HeroSkinTypeId.GetValueOrDefault(1)).UrlSmall,
                        note.HeroLevel ?? 1));
        }

        private void UpdateHeroAvatarInfo(string heroSkinUrlSmall, int heroLevel)
        {
            this.HeroUrl.Set(heroSkinUrlSmall);
            this.HeroLevel.Set(heroLevel);
        }

        /// <summary>
        /// Clears in place rather than reassigning, so any holder of these dictionaries sees them
        /// emptied, then notifies the owner through the clear callback.
        /// </summary>
        private void ClearSelectedTroops()
        {
            _squadSectorTroops.Clear();         // в остальных режимах список юнитов очищаем в отряде, чтобы рефрешнулись старые контексты после отправки юнитов
            _squadBunkerTroops.Clear();         // в остальных режимах список юнитов очищаем в отряде, чтобы рефрешнулись старые контексты после отправки юнитов
            SelectedSquadCapacity = 0;
            _resetSelectionOnNextSquadFilling = true;
            _onSquadClear.NullSafeInvoke();
        }

        /// <summary>
        /// Return mode counts the prebuilt squad without the hero troop id. Other modes count the
        /// sector and bunker squads merged, e.g. {1:10} and {1:5, 2:3} merge to {1:15, 2:3}, giving
        /// 18. When both are empty the previous value is left as it was.
        /// </summary>
        private void SetSelectedSquadCapacity()
        {
            switch (_modeConfigurator.GetModeType)
            {
                case BaseSTModeConfigurator.ModeType.Return:
                    SelectedSquadCapacity = SendTroopsHelper.CalculateCount(_squadSectorTroops, true);
                    break;
                default:
                    if (_squadSectorTroops.AotAny() || _squadBunkerTroops.AotAny())
                    {
                        SelectedSquadCapacity = SendTroopsHelper.CalculateCount(
                            SendTroopsHelper.MergeTroops(_squadSectorTroops, _squadBunkerTroops));
                    }
                    break;
            }
        }
    }
}
