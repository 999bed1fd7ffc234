/*
 * Lets the user pick an alliance and a bonus for each of seven wonder slots and send the whole set
 * to the server. Refresh builds the slot states once per wonder from the location's server
 * bonuses. It then updates the timers, the applied flags and the logo prompt, and pushes every
 * slot into its item context. The item contexts report choices through OnSelectAlly and
 * OnSelectBonus, which edit the shared slot dictionary and mark the context dirty. OnApplyClick
 * turns that dictionary into an alliance-to-bonus map and runs UpdateWonderBonusesCmd.
 */
using System.Collections.Generic;
using System.Linq;
using Assets.Model.Base.Common.Localization;
using Assets.Model.Base.Gameplay;
using Assets.Model.Base.Gameplay.Locations;
using Assets.Model.Base.Gameplay.Locations.Notes;
using Assets.Model.Base.Gameplay.Locations.Wonder;
using Assets.Model.Base.Gameplay.Locations.Wonder.Commands;
using Assets.Model.Base.Gameplay.Static;
using Assets.Model.Base.Gameplay.Static.Data;
using Assets.Model.Base.Gameplay.Users;
using Assets.Model.Base.Gameplay.Users.Data;
using Assets.ViewModel.Base.Common.Contextes;
using Assets.ViewModel.Base.Common.Contextes.Core;
using Assets.Model.Base;
using Assets.ViewModel.Base;

namespace Assets.ViewModel.Base.Forms.Wonder
{
    public class WonderSettingsTabContext : RefreshableContext
    {
        #region Constants, Types, Delegates, Events

        /// <summary>
        /// State of one slot; both values are null in a slot not yet filled, and OnApplyClick
        /// refuses to send while any slot holds a null.
        /// </summary>
        public class BonusState
        {
            public long? AllianceId;
            public int? BonusId;
        }

        #endregion


        #region Fields

        /// <summary>
        /// Keys are slot positions 0 to 6: 0 is the holder, 1-3 positive, 4-6 negative, matching
        /// the indexes given to the item contexts below. Built once per wonder and then edited by
        /// the selection callbacks.
        /// </summary>
        private Dictionary<int, WonderSettingsTabContext.BonusState> _allyAndBonusStates;
        /// <summary>
        /// Kept from the last Refresh for use by the timers, labels and OnApplyClick; _location is
        /// the user's cached location with the same id.
        /// </summary>
        private LocationNote _locationNote;
        private Location _location;

        private long _id;

        /// <summary>
        /// The numbers 0 to 6 match the slot keys of _allyAndBonusStates that FillBonuses reads for
        /// each item.
        /// </summary>
        public readonly WonderBonusItemContext OwnerBonus = new WonderBonusItemContext(0);
        public readonly WonderBonusItemContext FirstPositiveBonus = new WonderBonusItemContext(1);
        public readonly WonderBonusItemContext SecondPositiveBonus = new WonderBonusItemContext(2);
        public readonly WonderBonusItemContext ThirdPositiveBonus = new WonderBonusItemContext(3);
        public readonly WonderBonusItemContext FirstNegativeBonus = new WonderBonusItemContext(4);
        public readonly WonderBonusItemContext SecondNegativeBonus = new WonderBonusItemContext(5);
        public readonly WonderBonusItemContext ThirdNegativeBonus = new WonderBonusItemContext(6);

        public readonly StringProperty BonusDescription = new StringProperty();
        public readonly DoubleProperty BonusChangeTimer = new DoubleProperty();
        public readonly BoolProperty BonusChangeTimerIsVisible = new BoolProperty();
        public readonly BoolProperty BonusResetTimerIsVisible = new BoolProperty();
        public readonly BoolProperty KingIsApplied = new BoolProperty();
        public readonly BoolProperty PositiveIsApplied = new BoolProperty();
        public readonly BoolProperty NegativeIsApplied = new BoolProperty();
        /// <summary>
        /// True until the alliance has a custom logo or has skipped choosing one; see Refresh.
        /// </summary>
        public readonly BoolProperty NeedToChooseLogo = new BoolProperty(true);
        public readonly BoolProperty NeedToApplyChanges = new BoolProperty(false);

        public readonly BoolProperty ShowOverlay = new BoolProperty();

        #endregion


        #region ViewModel

        public WonderSettingsTabContext()
        {
        }

        public void Set(long locationId)
        {
            if (_id == locationId)
                return;

            _id = locationId;
            // Dropping the state makes the next Refresh with an occupant rebuild it from the new
            // wonder's server bonuses.
            _allyAndBonusStates = null;

            // Assigns the selection callbacks to all seven item contexts; repeating this for each
            // new id only reassigns the same handlers.
            ApplyCallBacks();

            MarkAsDirty();
        }
        #endregion


        #region Private

        /// <summary>
        /// Подписка на события модели, которые могут привести к изменению закешированных данных.
        /// </summary>
        protected override void Subscribe(UserReadContext user)
        {
            Subscriber.Enable(user.Alliance.OnWonderBonusChanged);
            Subscriber.Enable(user.Alliance.OnChanged);
            Subscriber.Enable<long>(AppModel.LocationNotes.NoteChanged, locationId => locationId == _id);
            Subscriber.Enable(user.Locations.LocationsChanged);
        }

        /// <summary>
        /// Обновление данных по требованию.
        /// </summary>
        protected override void Refresh(UserReadContext user)
        {
            // The note supplies the occupant and the applied flag; the cached location supplies
            // the server bonuses and timers used below.
            _locationNote = AppModel.LocationNotes.GetWonderById(_id);
            _location = user.Locations.CachedLocations.Find(loc => _id == loc.Id);

            // Without a cached location or an occupant Refresh stops here, leaving every property
            // and item as it was.
            if (_location == null)
                return;

            if (_locationNote == null || _locationNote.OccupantAllianceId == null)
                return;

            // The state is built only on the first refresh with an occupant after a wonder is set,
            // so later refreshes keep the user's unsent edits instead of reloading the server
            // bonuses.
            if (_allyAndBonusStates == null)
            {
                GenerateState(_location.GameData.WonderData.Bonuses);
            }

            SetBonusTimer();
            SetDescriptionLabelsVisibility();

            // A custom logo hides the prompt; without one the prompt stays until the user skips
            // it.
            if (user.Alliance.Appearance.IsCustomLogo)
            {
                NeedToChooseLogo.Set(false);
            }
            else
            {
                NeedToChooseLogo.Set(!user.Alliance.Appearance.CustomLogoSkipped);
            }

            FillBonuses();
        }

        private void ApplyCallBacks()
        {
            OwnerBonus.OnAllyChanged = OnSelectAlly;
            OwnerBonus.OnBonusChanged = OnSelectBonus;
            FirstPositiveBonus.OnAllyChanged = OnSelectAlly;
            FirstPositiveBonus.OnBonusChanged = OnSelectBonus;
            SecondPositiveBonus.OnAllyChanged = OnSelectAlly;
            SecondPositiveBonus.OnBonusChanged = OnSelectBonus;
            ThirdPositiveBonus.OnAllyChanged = OnSelectAlly;
            ThirdPositiveBonus.OnBonusChanged = OnSelectBonus;
            FirstNegativeBonus.OnAllyChanged = OnSelectAlly;
            FirstNegativeBonus.OnBonusChanged = OnSelectBonus;
            SecondNegativeBonus.OnAllyChanged = OnSelectAlly;
            SecondNegativeBonus.OnBonusChanged = OnSelectBonus;
            ThirdNegativeBonus.OnAllyChanged = OnSelectAlly;
            ThirdNegativeBonus.OnBonusChanged = OnSelectBonus;
        }

        private void FillBonuses()
        {
            if (_locationNote == null)
                return;

            if (_locationNote.OccupantAllianceId == null)
                return;

            // Each item receives its own slot values together with the states of all slots.
            var states = _allyAndBonusStates.Values.ToList();
            OwnerBonus.Set(_allyAndBonusStates[0].AllianceId, _allyAndBonusStates[0].BonusId, states);
            FirstPositiveBonus.Set(_allyAndBonusStates[1].AllianceId, _allyAndBonusStates[1].BonusId, states);
            SecondPositiveBonus.Set(_allyAndBonusStates[2].AllianceId, _allyAndBonusStates[2].BonusId, states);
            ThirdPositiveBonus.Set(_allyAndBonusStates[3].AllianceId, _allyAndBonusStates[3].BonusId, states);
            FirstNegativeBonus.Set(_allyAndBonusStates[4].AllianceId, _allyAndBonusStates[4].BonusId, states);
            SecondNegativeBonus.Set(_allyAndBonusStates[5].AllianceId, _allyAndBonusStates[5].BonusId, states);
            ThirdNegativeBonus.Set(_allyAndBonusStates[6].AllianceId, _allyAndBonusStates[6].BonusId, states);
        }

        /// <summary>
        /// Builds the slots in key order: slot 0 for the occupant, with its server bonus or none,
        /// then the positive and the negative slots. Example: an occupant with a bonus, one
        /// positive ally and no negatives gives keys 0 and 1 filled, empty 2 and 3, then empty 4, 5
        /// and 6.
        /// </summary>
        private void GenerateState(Dictionary<long, int> bonuses)
        {
            if (_locationNote.OccupantAllianceId == null)
                return;

            _allyAndBonusStates = new Dictionary<int, WonderSettingsTabContext.BonusState>();

            if (bonuses != null && bonuses.ContainsKey(_locationNote.OccupantAllianceId.Value))
            {
                _allyAndBonusStates.Add(_allyAndBonusStates.Count, new WonderSettingsTabContext.BonusState()
                {
                    AllianceId = _locationNote.OccupantAllianceId.Value,
                    BonusId = bonuses[_locationNote.OccupantAllianceId.Value]
                });
            }
            else
            {
                _allyAndBonusStates.Add(_allyAndBonusStates.Count, new WonderSettingsTabContext.BonusState()
                {
                    AllianceId = _locationNote.OccupantAllianceId.Value,
                    BonusId = null
                });
            }

            AddBonusesToState(bonuses, WonderBonusKind.Positive);
            AddBonusesToState(bonuses, WonderBonusKind.Negative);
        }

        private void AddBonusesToState(Dictionary<long, int> bonuses, WonderBonusKind kind)
        {
            int bonusesCount = 0;

            if(bonuses != null)
            foreach (var bonus in bonuses)
            {
                // The occupant's entry is already in slot 0, so it is not repeated among the
                // allies.
                if (_locationNote.OccupantAllianceId != null && _locationNote.OccupantAllianceId.Value == bonus.Key)
                {
                    continue;
                }

                WonderBonus currentBonus = StaticData.Current.WonderData.GetWonderBonus(bonus.Value);
                // A bonus id unknown to the static data is skipped, as elsewhere.
                if (currentBonus != null && currentBonus.Kind == kind)
                {
                    // Keys continue from Count, so with slot 0 filled the first positive ally gets
                    // key 1, and once three positive slots exist the first negative ally gets key
                    // 4.
                    _allyAndBonusStates.Add(_allyAndBonusStates.Count, new WonderSettingsTabContext.BonusState()
                    {
                        AllianceId = bonus.Key,
                        BonusId = bonus.Value
                    });
                    bonusesCount++;
                }
            }

            int maxCount = 0;
            if (kind == WonderBonusKind.Positive)
            {
                maxCount = 3;
            }
            else
            {
                maxCount = 3;
            }

            // Pads the kind up to three slots with empty states at fixed keys: positive 1 to 3,
            // negative 4 to 6. With two positive allies found, i runs once with value 2 and adds
            // key 3.
            for (int i = bonusesCount; i < maxCount; i++)
            {
                _allyAndBonusStates.Add(kind == WonderBonusKind.Positive ? i + 1 : i + 4, new WonderSettingsTabContext.BonusState());
            }
        }

        /// <summary>
        /// Chooses one countdown: a pending reset time wins over a pending change time, and
        /// BonusChangeTimer gets the seconds left of whichever is shown. Example: a reset 90
        /// seconds after server now shows the reset flag and sets 90. With neither pending, both
        /// flags go off and the description shows the edit frequency in hours.
        /// </summary>
        private void SetBonusTimer()
        {
            if (_location != null && _location.GameData.WonderData.BonusResetTime != null && AppModel.ServerTime.UtcNow < _location.GameData.WonderData.BonusResetTime)
            {
                BonusResetTimerIsVisible.Set(true);
                BonusChangeTimerIsVisible.Set(false);
                var value = (_location.GameData.WonderData.BonusResetTime.Value - AppModel.ServerTime.UtcNow).TotalSeconds;
                BonusChangeTimer.Set(value);
            }
            else if (_location != null && _location.GameData.WonderData.NextBonusChangeEnabledTime != null && AppModel.ServerTime.UtcNow < _location.GameData.WonderData.NextBonusChangeEnabledTime)
            {
                BonusChangeTimerIsVisible.Set(true);
                BonusResetTimerIsVisible.Set(false);
                var value = (_location.GameData.WonderData.NextBonusChangeEnabledTime.Value - AppModel.ServerTime.UtcNow).TotalSeconds;
                BonusChangeTimer.Set(value);
            }
            else
            {
                BonusChangeTimerIsVisible.Set(false);
                BonusResetTimerIsVisible.Set(false);
                BonusDescription.Set(Localizer.Instance.Localize("forms-wonderInfo_tabSettings_bonusChangeTime", StaticData.Current.WonderData.BonusEditEnabledFrequencyHours));
            }
        }

        private void SetDescriptionLabelsVisibility()
        {
            // When a reset time exists, the labels follow counts over all entries of Bonuses, the
            // occupant's included. They are true only at exactly 4 positive and 3 negative
            // entries, and bonus ids unknown to the static data are not counted.
            if (_location != null && _location.GameData.WonderData.Bonuses != null
                && _location.GameData.WonderData.BonusResetTime != null)
            {
                KingIsApplied.Set(true);

                int positiveBonuses = 0;
                int negativeBonuses = 0;
                foreach (var bonus in _location.GameData.WonderData.Bonuses)
                {
                    var kind = StaticData.Current.WonderData.GetWonderBonus(bonus.Value);
                    if (kind != null)
                        if (kind.Kind == WonderBonusKind.Positive)
                        {
                            positiveBonuses++;
                        }
                        else
                        {
                            negativeBonuses++;
                        }
                }

                PositiveIsApplied.Set(4 == positiveBonuses);
                NegativeIsApplied.Set(3 == negativeBonuses);
            }
            else if (_location != null && _location.GameData.WonderData.Bonuses != null
                && _locationNote != null && _locationNote.WonderInfo != null && _locationNote.WonderInfo.IsBonusesApplied)
            {
                KingIsApplied.Set(true);
                PositiveIsApplied.Set(true);
                NegativeIsApplied.Set(true);
            }
            else
            {
                KingIsApplied.Set(false);
                PositiveIsApplied.Set(false);
                NegativeIsApplied.Set(false);
            }

            // The items' working status follows IsBonusesApplied alone, independent of the label
            // branch above.
            if (_location != null && _location.GameData.WonderData != null
                && _locationNote != null && _locationNote.WonderInfo != null
                && _locationNote.WonderInfo.IsBonusesApplied)
            {
                SetBonusesState(true);
            }
            else
            {
                SetBonusesState(false);
            }
        }

        private void SetBonusesState(bool isWorking)
        {
            OwnerBonus.SetWorkingStatus(isWorking);
            FirstPositiveBonus.SetWorkingStatus(isWorking);
            SecondPositiveBonus.SetWorkingStatus(isWorking);
            ThirdPositiveBonus.SetWorkingStatus(isWorking);
            FirstNegativeBonus.SetWorkingStatus(isWorking);
            SecondNegativeBonus.SetWorkingStatus(isWorking);
            ThirdNegativeBonus.SetWorkingStatus(isWorking);
        }

        #endregion


        #region Commands

        /// <summary>
        /// Sends the full set or nothing: any slot missing an alliance or a bonus pushes the
        /// failure notification and returns. The loop reads keys 0 to Count-1, which GenerateState
        /// builds as contiguous. Each alliance may fill only one slot, because a repeated id makes
        /// Dictionary.Add throw.
        /// </summary>
        public void OnApplyClick()
        {
            var bonuses = new Dictionary<long, int>();
            for (int i = 0; i < _allyAndBonusStates.Count; i++)
            {
                if (_allyAndBonusStates[i].AllianceId == null || _allyAndBonusStates[i].BonusId == null)
                {
                    AppModel.Notifications.PushLocalizedNotification(Localizer.Instance.Localize("forms-wonderInfo_tabSettings_failApply"), NotificationGroupId.None);
                    return;
                }

                bonuses.Add(_allyAndBonusStates[i].AllianceId.Value, _allyAndBonusStates[i].BonusId.Value);
            }

            // _location is the cached location read in the last Refresh.
            var cmd = new UpdateWonderBonusesCmd(_location, bonuses);
            // The overlay covers the command while it runs; on success only NeedToApplyChanges is
            // cleared, and the local slot states stay as edited.
            cmd.IfStarting(c => ShowOverlay.Set(true))
                .IfFinished(c => ShowOverlay.Set(false))
                .IfOk(c =>
                {
                    NeedToApplyChanges.Set(false);
                    AppModel.Notifications.PushLocalizedNotification(Localizer.Instance.Localize("forms-wonderInfo_tabSettings_successApply"), NotificationGroupId.None);
                })
                .Execute();
        }

        /// <summary>
        /// pos is a slot key from 0 to 6. The edit lives only in the local state, which Refresh
        /// keeps because the state is not rebuilt while non-null, until OnApplyClick sends it.
        /// </summary>
        public void OnSelectBonus(int pos, int bonusId)
        {
            _allyAndBonusStates[pos].BonusId = bonusId;
            NeedToApplyChanges.Set(true);
            MarkAsDirty();
        }

        public void OnSelectAlly(int pos, long allyId)
        {
            // An ally choice leaves the slot's bonus as it was, and a bonus choice leaves the
            // ally.
            _allyAndBonusStates[pos].AllianceId = allyId;
            NeedToApplyChanges.Set(true);
            MarkAsDirty();
        }

        public void OnSelectClanLogoClick()
        {
            AppViewModel.Forms.Open(FormType.WonderAllianceLogoSelectForm);
        }

        #endregion
    }
}
