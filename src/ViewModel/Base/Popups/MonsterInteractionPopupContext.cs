/*
 * Drives a popup for attacking a monster location with the hero: Set stores the location note id
 * from State and re-subscribes. Subscribe wires refreshes to changes of that note and to hero
 * status, level and equipment events. Refresh reads the note and the static monster, skin and hero
 * data to fill health, the escape countdown, hero energy, travel time and loot.
 * RefreshOnNormalized only recomputes strike counts and closes once the monster has escaped.
 * Strike actions check hero state and energy, compare travel time with the escape time, and send a
 * UnitSendCmd toward the negated id, asking for confirmation when the trip is too long.
 */
using System;

using Assets.Model.Base;
using Assets.Model.Base.Common.Errors;
using Assets.Model.Base.Common.Localization;
using Assets.Model.Base.Network.GameServer;
using Assets.Model.Base.Gameplay;
using Assets.Model.Base.Gameplay.EntityEffects.Data;
using Assets.Model.Base.Gameplay.Hero.Data;
using Assets.Model.Base.Gameplay.Items.Data;
using Assets.Model.Base.Gameplay.Locations.Notes;
using Assets.Model.Base.Gameplay.Static;
using Assets.Model.Base.Gameplay.Static.Data;
using Assets.Model.Base.Gameplay.Troops;
using Assets.Model.Base.Gameplay.Units;
using Assets.Model.Base.Gameplay.Units.Payloads;
using Assets.ViewModel.Base.Common.Contextes;
using Assets.ViewModel.Base.Common.Contextes.Core;
using Assets.ViewModel.Base.Common.Misc;
using Assets.ViewModel.Base.Controls;

using JetBrains.Annotations;

namespace Assets.ViewModel.Base.Popups
{
    public class MonsterInteractionPopupContext : PopupContextRefreshable<MonsterInteractionPopupContext.State>
    {
        public readonly IntProperty MonsterLevel = new IntProperty();
        public readonly IntProperty MonsterMaxHealth = new IntProperty();
        public readonly IntProperty MonsterCurrentHealth = new IntProperty();

        public readonly StringProperty MonsterUrl = new StringProperty();
        public readonly StringProperty MonsterName = new StringProperty();

        public readonly DoubleProperty EscapeTime = new DoubleProperty();
        public readonly Collection<TrophyItemContext> RewardItems = new Collection<TrophyItemContext>();

        public readonly IntProperty HeroState = new IntProperty();
        public readonly StringProperty HeroStatus = new StringProperty();
        public readonly IntProperty HeroLevel = new IntProperty();
        public readonly IntProperty HeroMaxEnergy = new IntProperty();
        public readonly IntProperty HeroCurrentEnergy = new IntProperty();
        public readonly StringProperty HeroUrl = new StringProperty();
        public readonly StringProperty HeroName = new StringProperty();

        public readonly StringProperty TravelTimeText = new StringProperty();

        public readonly IntProperty SingleStrikeEnergyCost = new IntProperty();
        public readonly IntProperty BatchStrikesEnergyCost = new IntProperty();
        public readonly StringProperty EnoughEnergy = new StringProperty();

        public readonly TriggerProperty NotEnoughEnergy = new TriggerProperty();

        public class State
        {
            public long Id;
        }

        /// <summary>
        /// Location note id taken from State; 0 means none was given, and Subscribe then wires
        /// nothing. Its negation is used as the target id when sending.
        /// </summary>
        private long _id;
        /// <summary>
        /// Set only by Refresh; together with _type it drives the escape check and strike math
        /// between full refreshes.
        /// </summary>
        private DateTime _monsterTimeFound;
        private MonsterType _type;
        /// <summary>
        /// Set after a successful send, so CanSendHero refuses any further strike from this
        /// context.
        /// </summary>
        private bool _alreadySent;

        protected override void Set()
        {
            // A null State keeps the previously stored id.
            if (CurrentState != null)
                _id = CurrentState.Id;

            MarkAsDirtyAndResubscribe();
        }

        protected override void Subscribe(UserReadContext user)
        {
            if (_id == 0)
                return;

            // Only changes to this popup's own note trigger a refresh.
            Subscriber.Enable(AppModel.LocationNotes.NoteChanged, id => id == _id);
            Subscriber.Enable(user.Hero.StatusChanged);
            Subscriber.Enable(user.Hero.OnLevelChanged);
            Subscriber.Enable(user.Hero.EquipmentChanged);
            Subscriber.EnableOnNormalized();
        }

        protected override void Refresh(UserReadContext user)
        {
            // A missing note or monster info leaves every property as it was.
            LocationNote note = AppModel.LocationNotes[_id];
            if (note == null || note.MonsterInfo == null)
                return;

            // A dead monster closes the popup instead of refreshing.
            if (note.MonsterInfo.IsDead)
            {
                ClosePopup();
                return;
            }

            // Stored before the type and skin lookups, so it updates even if one of them fails
            // below.
            _monsterTimeFound = note.MonsterInfo.TimeFound;

            _type = StaticData.Current.MonsterData.GetMonsterType(note.MonsterInfo.MonsterTypeId);
            if (_type == null)
                return;

            var skin = StaticData.Current.MonsterData.GetMonsterSkinType(note.MonsterInfo.MonsterSkinTypeId);
            if (skin == null)
                return;

            HeroLevelInfo heroLevelInfo = StaticData.Current.HeroData.GetHeroLevelInfo(user.Hero.Level);
            // Every property write comes after this check, so a missing lookup keeps the previous
            // values on screen.
            if (user.Hero.HeroData == null || StaticData.Current.HeroData == null || heroLevelInfo == null)
                return;

            MonsterLevel.Set(_type.Level);
            MonsterMaxHealth.Set(_type.MaxHealthPoints);
            // Negative health is clamped to 0 for display.
            MonsterCurrentHealth.Set(note.MonsterInfo.CurrentHealthPoints < 0 ? 0 : note.MonsterInfo.CurrentHealthPoints);
            MonsterUrl.Set(skin.SmallUrl);
            MonsterName.Set(skin.Name);

            // Escape moment = time found + TimeToEscapeMinutes; found at 10:00 with 30 minutes
            // gives 10:30, so at 10:20 server time EscapeTime is 600 seconds, and it goes negative
            // once that moment passes.
            DateTime timeEscape = note.MonsterInfo.TimeFound + new TimeSpan(0, 0, _type.TimeToEscapeMinutes, 0);
            EscapeTime.Set((timeEscape - AppModel.ServerTime.UtcNow).TotalSeconds);

            HeroState.Set((int)user.Hero.State);
            HeroStatus.Set(user.Hero.State.ToLocalizedString());
            HeroLevel.Set(user.Hero.Level);
            HeroMaxEnergy.Set((int)user.EntityEffects.HeroGetCharacteristic(EntityStatKindId.HeroEnergyCapacityLimit));

            var heroSkin = user.Hero.GetHeroSkinType();
            if (heroSkin != null)
            {
                HeroUrl.Set(heroSkin.UrlSmall);
                HeroName.Set(heroSkin.Name);
            }

            // Travel time is estimated for one hero unit in a hero squad under a MonsterAttack
            // order, the same shape FillAndCheckTime builds when the hero is not in a bunker.
            var troops = new Troops(TroopsTypeId.HeroUnit1, 1);
            var heroSquad = new HeroSquad { Troops = troops };
            var payload = new TroopsPayload { HeroSquad = heroSquad, Order = TroopsOrderId.MonsterAttack };

            // Uses the same target as SendHero: the negated note id, typed UserOrLocation.
            TravelTimeText.Set(TroopsParametersHelper.GetTroopsTime(user, payload, true, MapObjectTypeId.UserOrLocation, -_id, false));

            SingleStrikeEnergyCost.Set(_type.SingleStrikeEnergyCost);
            UpdateStrikesCount(user);

            // Cleared first so repeated refreshes do not pile up duplicate loot entries.
            RewardItems.Clear();
            RewardItems.AddRange(TrophyItemContext.GetTrophiesContextsFromUserPrize(_type.PotentialLoot, true));
        }

        /// <summary>
        /// Does nothing until Refresh has set _type and _monsterTimeFound.
        /// </summary>
        protected override void RefreshOnNormalized(UserReadContext user)
        {
            if (_type == null)
                return;

            // Uses server time like the EscapeTime countdown; reaching exactly TimeToEscapeMinutes
            // already counts as escaped.
            TimeSpan monsterLife = AppModel.ServerTime.UtcNow - _monsterTimeFound;
            bool isMonsterEscaped = monsterLife.TotalMinutes >= _type.TimeToEscapeMinutes;
            if (isMonsterEscaped)
            {
                ClosePopup();
                return;
            }

            // Between full refreshes, only the energy-derived values are recomputed.
            UpdateStrikesCount(user);
        }

        private void UpdateStrikesCount(UserReadContext user)
        {
            HeroCurrentEnergy.Set((int)user.Hero.Energy);
            // Whole strikes the current energy affords, truncated: energy 25 at cost 10 gives 2.
            int strikesCount = (int)(user.Hero.Energy / _type.SingleStrikeEnergyCost);
            // The batch cost covers every affordable strike but never fewer than two: energy 35 at
            // cost 10 gives 30, and energy 5 still gives 20, which CheckEnergy then refuses.
            BatchStrikesEnergyCost.Set(_type.SingleStrikeEnergyCost * (strikesCount >= 2 ? strikesCount : 2));
            // Fewer than two affordable strikes shows the not-enough message, since a batch means
            // at least two.
            EnoughEnergy.Set(strikesCount >= 2 ? Localizer.Instance.Localize("forms-monsterInteraction_EnergyIsEnoughFor", strikesCount) : Localizer.Instance.Localize("forms-monsterInteraction_EnergyIsNotEnough"));
        }

        [UsedImplicitly]
        public void AddEnergy()
        {
            // The hero state is copied out and the read disposed before any notification or popup
            // is opened.
            HeroState heroState;
            using (UserReadContext user = AppModel.ReadUser())
            {
                heroState = user.Hero.State;
            }

            // Dead and out-of-sector heroes only get a notification; any other state opens the
            // energy popup in HeroEnergy mode.
            switch (heroState)
            {
                case Assets.Model.Base.Gameplay.Hero.Data.HeroState.Dead:
                    AppModel.Notifications.Push("notification-cantMoveThereHeroIdDead");
                    break;
                case Assets.Model.Base.Gameplay.Hero.Data.HeroState.OutOfSector:
                    AppModel.Notifications.Push("notification-heroForm_cantDoActionOutOfSector");
                    break;
                default:
                    AppViewModel.Popups.Open(PopupType.HeroBuyOrUseEnergyOrExperiencePopup, new HeroBuyOrUseEnergyOrExperiencePopupContext.State { PopupMode = ItemKindId.HeroEnergy });
                    break;
            }
        }

        [UsedImplicitly]
        public void MakeSingleStrike()
        {
            bool heroInBunker;
            using (var user = AppModel.ReadUser())
            {
                // Checks against the cost last shown by Refresh, not a fresh static lookup.
                if (!CanSendHero(user, SingleStrikeEnergyCost.Value))
                    return;

                // Being in a bunker decides both the payload shape and whether bunker troops are
                // sent.
                heroInBunker = user.Hero.State == Assets.Model.Base.Gameplay.Hero.Data.HeroState.InBunker;
            }

            // Runs after the user read is disposed; FillAndCheckTime opens its own read.
            SendTroops(heroInBunker);
        }

        [UsedImplicitly]
        public void MakeBatchStrikes()
        {
            int strikesAmount;
            bool heroInBunker;
            using (UserReadContext user = AppModel.ReadUser())
            {
                // The strike count needs _type, so nothing happens before a Refresh has found the
                // monster type.
                if (_type == null || !CanSendHero(user, BatchStrikesEnergyCost.Value))
                    return;

                heroInBunker = user.Hero.State == Assets.Model.Base.Gameplay.Hero.Data.HeroState.InBunker;
                // Recomputed from current energy as in UpdateStrikesCount: energy 35 at cost 10
                // sends 3 strikes.
                strikesAmount = (int)(user.Hero.Energy / _type.SingleStrikeEnergyCost);
            }

            SendTroops(heroInBunker, strikesAmount);
        }

        private bool CanSendHero(UserReadContext user, int strikeCost)
        {
            // Checks run in order: already sent, hero state, then energy; only an energy failure
            // also fires NotEnoughEnergy, on top of CheckEnergy's notification.
            if (_alreadySent)
                return false;

            if (!CheckState(user))
                return false;

            if (!CheckEnergy(user, strikeCost))
            {
                NotEnoughEnergy.Set();
                return false;
            }

            return true;
        }

        private void SendTroops(bool heroInBunker, int strikesAmount = 1)
        {
            TroopsPayload payload;
            Troops troops;
            // If the trip takes longer than the monster has left, or the note data is missing, a
            // Yes/No box asks first; Yes sends anyway and No does nothing.
            if (!FillAndCheckTime(out payload, out troops, heroInBunker))
            {
                ButtonContext.AlertButtonData[] buttonsData =
                {
                    new ButtonContext.AlertButtonData { Type = DialogResult.Yes },
                    new ButtonContext.AlertButtonData { Type = DialogResult.No }
                };
                var localizedMessage = Localizer.Instance.Localize("alert-attackingMonster_notEnoughTime");
                // The callback captures the payload and troops built by FillAndCheckTime, so a
                // confirmed send uses exactly those.
                var yesNoCallback = new Action<DialogResult>(result =>
                {
                    if (result == DialogResult.Yes)
                        SendHero(payload, strikesAmount, heroInBunker, troops);
                });

                AppViewModel.Dialogs.OpenMessageBox(localizedMessage, buttonsData, yesNoCallback);
                return;
            }

            SendHero(payload, strikesAmount, heroInBunker, troops);
        }

        private void SendHero(TroopsPayload payload, int strikesAmount, bool heroInBunker, Troops troops)
        {
            // The target is the negated note id typed UserOrLocation; bunker troops are passed
            // only when the hero is in a bunker, and the strike count goes as monsterAttacksCount.
            new UnitSendCmd(AppModel.UserId,
                            -_id,
                            null,
                            payload,
                            targetTypeId: MapObjectTypeId.UserOrLocation,
                            monsterAttacksCount: strikesAmount,
                            squadBunkerTroops: heroInBunker ? troops : null)
                .IfOk((IGameCmd c) =>
                {
                    // Marked sent before closing so no further strike can go out from this
                    // context.
                    _alreadySent = true;
                    ClosePopup();
                })
                .IfError((IGameCmd c) =>
                {
                    // Only the inactive-location error closes the popup; other errors leave it
                    // open and _alreadySent false, so another try is possible.
                    if (c.Response.FaultDto.ErrorCode == ErrorCode.Location_IsNotActive)
                        ClosePopup();
                })
                .Execute();
        }

        private bool CheckState(UserReadContext user)
        {
            if (user.Hero.State == Assets.Model.Base.Gameplay.Hero.Data.HeroState.Dead)
            {
                AppModel.Notifications.Push("notification-hero_monsterInteraction_CantAttack_Dead");
                return false;
            }

            if (user.Hero.State == Assets.Model.Base.Gameplay.Hero.Data.HeroState.OutOfSector)
            {
                AppModel.Notifications.Push("notification-hero_monsterInteraction_CantAttack_OutOfSector");
                return false;
            }

            return true;
        }

        private bool CheckEnergy(UserReadContext user, int energyNeeded)
        {
            // Equal energy is enough: energy 10 at cost 10 passes.
            if (user.Hero.Energy >= energyNeeded)
                return true;

            AppModel.Notifications.Push("notification-hero_monsterInteraction_CantAttack_NotEnoughEnergy");
            return false;
        }

        private bool FillAndCheckTime(out TroopsPayload payload, out Troops troops, bool heroInBunker)
        {
            using (UserReadContext user = AppModel.ReadUser())
            {
                payload = new TroopsPayload { Order = TroopsOrderId.MonsterAttack };
                troops = new Troops(TroopsTypeId.HeroUnit1, 1);

                // Outside a bunker the hero travels as a hero squad; in a bunker the payload gets
                // empty troops and the hero unit goes as bunker troops in SendHero.
                if (!heroInBunker)
                    payload.HeroSquad = new HeroSquad { Troops = troops };
                else
                    payload.Troops = new Troops();

                LocationNote note = AppModel.LocationNotes[_id];
                if (note == null || note.MonsterInfo == null)
                    return false;

                MonsterType monster = StaticData.Current.MonsterData.GetMonsterType(note.MonsterInfo.MonsterTypeId);
                if (monster == null)
                    return false;

                DateTime timeEscape = note.MonsterInfo.TimeFound + new TimeSpan(0, 0, monster.TimeToEscapeMinutes, 0);
                TimeSpan escapeTimeLeft = timeEscape - AppModel.ServerTime.UtcNow;

                TimeSpan timeSpan = user.Units.GetTimeSpan(new Unit { TargetTypeId = MapObjectTypeId.UserOrLocation, TargetUserId = -_id, TroopsPayload = payload },
                                                           user.MapPos,
                                                           note.MapPos,
                                                           heroInBunker,
                                                           true);
                // True when travel fits within the remaining escape time, equality included; for a
                // monster already past its escape time the time left is negative, so this returns
                // false.
                return timeSpan <= escapeTimeLeft;
            }
        }

        [UsedImplicitly]
        public void ClosePopup()
        {
            Close(false);
        }
    }
}
