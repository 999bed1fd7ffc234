/*
 * Builds the rows of a sector troop list and handles what happens when a row is opened.
 * TroopsInSectorContext subscribes to unit and troop change events and, on refresh, rebuilds its
 * collection in three groups: the fixed own-troops and bunker rows first, then allied
 * reinforcement units, then enemy units in the sector. Each row is a TroopInSectorItemContext
 * filled through Set from a Params value; the filter category and the ids in it choose the row's
 * color, avatar, title, amounts and icon. OnOpenCallback reads the fields stored by the last Set
 * and, by the same category, calls a SendTroopsForm action or opens the send-troops form in review
 * mode.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Assets.ViewModel.Base.Common.Navigation;
using Assets.Model.Base;
using Assets.Model.Base.Gameplay;
using Assets.Model.Base.Gameplay.Common.SceneObjectTypes.Info;
using Assets.Model.Base.Gameplay.Hero.Data;
using Assets.Model.Base.Gameplay.Map;
using Assets.Model.Base.Gameplay.Troops;
using Assets.Model.Base.Gameplay.Units;
using Assets.Model.Base.Gameplay.Units.Payloads;
using Assets.Model.Base.Gameplay.Users.Notes;
using Assets.ViewModel.Base.Common.Contextes;
using Assets.ViewModel.Base.Common.Contextes.Core;
using Assets.ViewModel.Base.Forms.SendTroops;
using Assets.ViewModel.Base.Controls;
using Assets.Model.Base.Gameplay.Locations.Notes;
using Assets.Model.Base.Common.Localization;
using Assets.Model.Base.Gameplay.Misc;
using Assets.Views.Base.Forms;

namespace Assets.ViewModel.Base.Forms.CommandCenter.TroopsInSector
{
    public class TroopInSectorItemContext : SimpleContext, ISettableContext2<TroopInSectorItemContext.Params>
    {
        /// <summary>
        /// All inputs for one row, where a null field means "not supplied". A null FilterCategories
        /// does not clear the stored category, and a null TroopsPower or GeneralTroopsAmount is
        /// shown as zeros.
        /// </summary>
        public struct Params
        {
            public long? OwnerId;
            public long? TargetId;
            public long? UnitId;
            public TroopsFilterCategories? FilterCategories;
            public long? GeneralTroopsAmount;
            public Dictionary<TroopsKindId, long> TroopsPower;
            public string GeneralTitle;
            public bool IsEmitter;
            public bool IsAtFront;
            public bool IsUnclickable;
            public long? MessageId;
            public Unit Unit;
        }
        private long? _ownerId;
        private long? _targetId;
        private bool _isEmitter;
        private bool _isUnclickable;
        /// <summary>
        /// Not nullable, so it holds the enum default until a Set supplies a category, and it keeps
        /// the previous category when a later Set omits one.
        /// </summary>
        private TroopsFilterCategories _filterCategories;
        private long? _messageId;

        public readonly AvatarExtendedContext AvatarExtended = new AvatarExtendedContext();
        public readonly BoolProperty IsHelpSquad = new BoolProperty();
        public readonly IntProperty ColorIndex = new IntProperty();
        public readonly StringProperty Title = new StringProperty();
        public readonly StringProperty Name = new StringProperty();
        public readonly BoolProperty IsClickable = new BoolProperty();
        public readonly BoolProperty IsInvasion = new BoolProperty();
        public readonly IntProperty IconIndex = new IntProperty();
        public readonly StringProperty Header = new StringProperty();
        public readonly StringProperty EmptyText = new StringProperty();
        public readonly StringProperty TroopsAmount = new StringProperty();
        public readonly StringProperty AttactTroopsAmount = new StringProperty();
        public readonly StringProperty DefenceTroopsAmount = new StringProperty();
        public readonly StringProperty IntelligenceTroopsAmount = new StringProperty();
        public readonly LongProperty TargetId = new LongProperty();
        public readonly BoolProperty IsMe = new BoolProperty();
        public readonly BoolProperty ContainsHeroSquad = new BoolProperty();

        public void Set(UserReadContext user, TroopInSectorItemContext.Params data)
        {
            _messageId = data.MessageId;
            _ownerId = data.OwnerId;
            _targetId = data.TargetId;
            _isEmitter = data.IsEmitter;
            _isUnclickable = data.IsUnclickable;

            // Without a category in Params, every decision below uses the category stored by the
            // earlier Set.
            if (data.FilterCategories.HasValue)
                _filterCategories = data.FilterCategories.Value;
            bool isAlly = (_filterCategories == TroopsFilterCategories.AllyUnit ||
                           _filterCategories == TroopsFilterCategories.ThisUserInOtherSector ||
                           _filterCategories == TroopsFilterCategories.AllyUnitInEmitter ||
                           _filterCategories == TroopsFilterCategories.TroopsReviewUserUnits);
            // A row counts as a help squad only when it has an ally-type category and also an
            // owner id.
            IsHelpSquad.Set(isAlly && _ownerId.HasValue);

            // Enemy rows get color index 1, both troop-review categories get 2, and every other
            // category gets 0.
            switch (_filterCategories)
            {
                case TroopsFilterCategories.EnemyInThisSector:
                    ColorIndex.Set(1);
                    break;
                case TroopsFilterCategories.TroopsReviewAllUnits:
                case TroopsFilterCategories.TroopsReviewUserUnits:
                    ColorIndex.Set(2);
                    break;
                default:
                    ColorIndex.Set(0);
                    break;
            }

            // The title is applied as a localization key. The avatar branches below may overwrite
            // Title again, because some of them pass Title as the property to fill.
            if (data.GeneralTitle != null)
                Title.SetLocalizedValue(data.GeneralTitle);

            // This is true only for allied reinforcement rows. Their owner is the user who sent
            // the troops, so the avatar shows that sender.
            bool isAllyTroopsOwner = _filterCategories == TroopsFilterCategories.AllyUnit;

            IsInvasion.Set(_filterCategories == TroopsFilterCategories.EnemyInThisSector);

            // The branches are tried in order and only the first match runs. Rows that have an
            // owner and are emitter or ally reinforcement rows show the owner's user note and put
            // a localized title with the user name into Title. For these rows IsMe is true only
            // when the owner is the current user.
            if ((_ownerId.HasValue) && ( _isEmitter || isAllyTroopsOwner))
            {
                UserNote note = AppModel.UserNotes[_ownerId.Value];
                SetAvatarContext(note, Title, Localizer.Instance.Localize("common-unitsInSector_title", note.UserName));
                IsMe.Set(AppModel.UserId == _ownerId.Value);
            }
            else if (_targetId.HasValue && (_targetId.Value<0) && _isEmitter)
            {
                // A negative target id marks a location, which is looked up by its negated value.
                // For example, target -42 reads location note 42.
                var note = AppModel.LocationNotes[-_targetId.Value];
                SetAvatarContext(note, Title, Localizer.Instance.Localize("forms-EmitterForm_garrison_emitter_troops"));
            }
            else if (_targetId.HasValue && (_targetId.Value < 0))
            {
                var note = AppModel.LocationNotes[-_targetId.Value];
                SetAvatarContext(note, Name, note.Name);
            }
            else if (_targetId.HasValue)
            {
                // At the front the target user is shown; otherwise the owner is shown. An owner id
                // must be present in that case, because _ownerId.Value is read.
                UserNote note = (data.IsAtFront) ?
                    AppModel.UserNotes[_targetId.Value] :
                    AppModel.UserNotes[_ownerId.Value];
                SetAvatarContext(note, Name, note.UserName);
            }
            else if (IsInvasion.Value && _ownerId != AppModel.UserId)
            {
                UserNote note = AppModel.UserNotes[_ownerId.Value];
                SetAvatarContext(note, Name, note.UserName);
            }
            else if (_ownerId.HasValue && _filterCategories == TroopsFilterCategories.TroopsReviewUserUnits)
            {
                // For review rows of one user, Name gets a localized title that contains the
                // user's name.
                UserNote note = AppModel.UserNotes[_ownerId.Value];
                SetAvatarContext(note, Name, Localizer.Instance.Localize("forms_troopsReviewForm_itemTitle", note.UserName));
                IsMe.Set(AppModel.UserId == _ownerId.Value);
            }

            IsClickable.Set(!data.IsUnclickable);

            // At-front rows that have no target stop here. The hero sign, amounts, power and icon
            // keep whatever values they already had.
            if (data.IsAtFront && !_targetId.HasValue)
                return;

            ShowHeroSignIfNeeded(user, data);

            TroopsAmount.Set((data.GeneralTroopsAmount ?? 0).ToString());
            // A supplied power dictionary must contain all three kinds, because the indexer throws
            // KeyNotFoundException on a missing key. A null dictionary shows 0 for each kind.
            if (data.TroopsPower == null)
                FillTroopsPower(0, 0, 0);
            else
                FillTroopsPower(data.TroopsPower[TroopsKindId.Attacking], data.TroopsPower[TroopsKindId.Defensive], data.TroopsPower[TroopsKindId.Recon]);

            IconIndex.Set(GetIconId(_filterCategories));
        }

        /// <summary>
        /// Fills the avatar from a user or location note and records the note's Id in TargetId. A
        /// null note, or a note of any other type, leaves the avatar, TargetId and the given
        /// property unchanged.
        /// </summary>
        private void SetAvatarContext(INote note, StringProperty settableProperty, string valueToSet)
        {
            if (note == null)
                return;

            if (note is UserNote)
                AvatarExtended.Set(note as UserNote);
            else if (note is LocationNote)
                AvatarExtended.Set(note as LocationNote);
            else
                return;

            TargetId.Set(note.Id);
            settableProperty.Set(valueToSet);
        }

        /// <summary>
        /// Maps the category to an icon index. Ally, ally-in-emitter, user-review and every
        /// unlisted category all give 0.
        /// </summary>
        private int GetIconId(TroopsFilterCategories filter)
        {
            switch (filter)
            {
                case TroopsFilterCategories.AllyUnit:
                case TroopsFilterCategories.AllyUnitInEmitter:
                case TroopsFilterCategories.TroopsReviewUserUnits:
                    return 0;
                case TroopsFilterCategories.ThisUserInBunker:
                    return 1;
                case TroopsFilterCategories.ThisUserAll:
                case TroopsFilterCategories.AllUnitsInEmitter:
                    return 2;
                case TroopsFilterCategories.EnemyInThisSector:
                    return 9;
                case TroopsFilterCategories.TroopsReviewAllUnits:
                    return 10;
                default:
                    return 0;
            }
        }

        /// <summary>
        /// Writes the three power values into their display properties. Set passes zeros when no
        /// power dictionary was given.
        /// </summary>
        private void FillTroopsPower(long attack, long defence, long recon)
        {
            AttactTroopsAmount.Set(attack);
            DefenceTroopsAmount.Set(defence);
            IntelligenceTroopsAmount.Set(recon);
        }

        private void ShowHeroSignIfNeeded(UserReadContext user, TroopInSectorItemContext.Params data)
        {
            // The hero sign appears when the row's unit carries a hero, or on the all-friendly row
            // while the hero is in the space office, or on the bunker row while the hero is in the
            // bunker.
            ContainsHeroSquad.Set(
                (data.Unit != null && data.Unit.ContainsHero) ||
                (_filterCategories == TroopsFilterCategories.AllFriendly && user.Hero.State == HeroState.InSpaceOffice) ||
                (_filterCategories == TroopsFilterCategories.ThisUserInBunker && user.Hero.State == HeroState.InBunker)
            );
        }

        /// <summary>
        /// Works only from the fields stored by the last Set, so it must be called after Set. Rows
        /// marked unclickable do nothing.
        /// </summary>
        public void OnOpenCallback()
        {
            if (_isUnclickable)
                return;

            switch (_filterCategories)
            {
                case TroopsFilterCategories.AllFriendly:
                    SendTroopsForm.ToBunker();
                    break;
                case TroopsFilterCategories.ThisUserInBunker:
                    SendTroopsForm.FromBunker();
                    break;
                case TroopsFilterCategories.AllyUnit:
                    // The owner is passed together with the current user id, and nothing happens
                    // when the row has no owner.
                    if (_ownerId.HasValue)
                       SendTroopsForm.ToTroopsOwner(_ownerId.Value, AppModel.UserId);
                    break;
                case TroopsFilterCategories.AllyUnitInEmitter:
                    if (_ownerId.HasValue && _targetId.HasValue)
                        SendTroopsForm.ViewOrReturnEmitterTroops(_ownerId.Value, _targetId.Value);
                    break;
                case TroopsFilterCategories.AllUnitsInEmitter:
                    // Emitter rows without a target id open nothing.
                    if (!_targetId.HasValue)
                        return;

                    // The target is forced negative so that it follows the location convention: 42
                    // and -42 both become -42.
                    AppViewModel.Forms.Open(FormType.SendTroopsForm,
                        new ViewModel.Base.Forms.SendTroops.SendTroopsContext.State()
                    {
                        TargetId = Math.Abs(_targetId.Value) * -1,
                        OrderId = TroopsOrderId.All,
                        FilterCategory = TroopsFilterCategories.AllUnitsInEmitter,
                        ModeConfigurator = new ReviewModeConfigurator(),
                        OwnerId = -1
                    });
                    break;
                case TroopsFilterCategories.TroopsReviewAllUnits:
                    // Opens the alliance-wide review. It passes the stored message id as the
                    // request id, so which review is shown depends on the MessageId given to Set.
                    AppViewModel.Forms.Open(FormType.SendTroopsForm, 
                        new ViewModel.Base.Forms.SendTroops.SendTroopsContext.State()
                        {
                            FilterCategory = TroopsFilterCategories.TroopsReviewAllUnits,
                            OrderId = TroopsOrderId.TroopsReview,
                            MapObjectType = MapObjectTypeId.Alliance,
                            ModeConfigurator = new ReviewModeConfigurator(),
                            RequestId = _messageId,
                            TitleKey = "forms_troopsReviewForm_AllUnitdItemTitle"
                        });
                    break;
                case TroopsFilterCategories.TroopsReviewUserUnits:
                    // Reviews a single user by passing the owner as both owner and target. It
                    // opens nothing when there is no owner.
                    if (_ownerId.HasValue)
                        AppViewModel.Forms.Open(FormType.SendTroopsForm,
                        new ViewModel.Base.Forms.SendTroops.SendTroopsContext.State()
                        {
                            OwnerId = _ownerId.Value,
                            TargetId = _ownerId.Value,
                            OrderId = TroopsOrderId.TroopsReview,
                            FilterCategory = TroopsFilterCategories.TroopsReviewUserUnits,
                            MapObjectType = MapObjectTypeId.UserOrLocation,
                            ModeConfigurator = new ReviewModeConfigurator(),
                            RequestId = _messageId,
                            TitleKey = "forms-sendTroopsForm_troopsReview_headerFrom"
                        });
                    break;
                default:
                    // Every category without its own case, enemy rows included if they were not
                    // unclickable, returns troops from the target.
                    DefaultTroopsProcessing();
                    break;
            }
        }

        private void DefaultTroopsProcessing()
        {
            // Prefers the target id from Params. Without one it falls back to the Id that
            // SetAvatarContext stored from the shown note.
            long target = _targetId ?? TargetId.Value;
            SendTroopsForm.ReturnFromTarget(target);
        }

        private void OnLiberateClick()
        {
            SendTroopsForm.ForwardSending(AppModel.UserId, TroopsOrderId.Liberation);
        }
    }

    /// <summary>
    /// A refreshable list whose rows are rebuilt entirely on every refresh, not updated in place.
    /// </summary>
    public class TroopsInSectorContext : RefreshableContext
    {
        public readonly Collection<TroopInSectorItemContext> TroopsInSectorList = new Collection<TroopInSectorItemContext>();
        /// <summary>
        /// Goes up by one on every refresh, so a bound view can detect each rebuild even when the
        /// row contents are the same as before.
        /// </summary>
        public readonly IntProperty ScrollRestrictionRevision = new IntProperty();

        /// <summary>
        /// The two fixed rows are the user's own troops and the bunker. The keys are the enum
        /// values cast to int, and each maps to the localization key used as that row's title.
        /// </summary>
        private readonly Dictionary<int, string> _troopsCategory = new Dictionary<int, string>()
        {
            { (int)TroopsFilterCategories.AllFriendly, "form-formCommandCenter_containers_containerMySectorTroops_friendly_troops" },
            { (int)TroopsFilterCategories.ThisUserInBunker, "form-formCommandCenter_tabMySector_bunker_control" }
        };

        /// <summary>
        /// Unit arrivals, departures and state changes, plus changes to the user's troops, are the
        /// events that lead to a rebuild.
        /// </summary>
        protected override void Subscribe(UserReadContext user)
        {
            Subscriber.Enable(user.Units.OnUnitAdded);
            Subscriber.Enable(user.Units.OnUnitRemoved);
            Subscriber.Enable(user.Units.OnUnitStateChanged);
            Subscriber.Enable(user.Troops.OnTroopsChanged);
        }
        protected override void Refresh(UserReadContext user)
        {
            // Row order is the fixed categories first, then allies, then enemies. The revision is
            // bumped after the new list has been set.
            TroopsInSectorList.Set(GetGeneralTroopsCategories(user).Concat(GetAllyTroopsOwners(user).Concat(GetEnemyTroopsOwners(user))));
            ScrollRestrictionRevision.Set(ScrollRestrictionRevision.Value + 1);
        }

        private IEnumerable<TroopInSectorItemContext> GetAllyTroopsOwners(UserReadContext user)
        {
            // Only ally reinforcement units in this sector that have a target-sector state are
            // listed. Sorting by UnitId keeps the order stable across refreshes.
            List<Unit> unitsList = user.Units.GetUnits(UnitFilterTypeId.Troops, UnitFilterStateId.InThisSector, UnitFilterOwnerId.Ally, TroopsOrderId.Reinforcement).Where(unit => unit.StateInTargetSector != null).OrderBy(unit => unit.UnitId).ToList();
            // One row per unit. Its power is calculated with the unit owner's effects, not the
            // current user's.
            return unitsList.Select((unit, i) => user.Make<TroopInSectorItemContext, TroopInSectorItemContext.Params>(new TroopInSectorItemContext.Params()
            {
                OwnerId = unit.OwnerUserId,
                FilterCategories = TroopsFilterCategories.AllyUnit,
                GeneralTroopsAmount = unit.TroopsPayload.TotalCount,
                TroopsPower = user.EntityEffects.CalculateTroopsPower(unit.TroopsPayload, unit.OwnerUserId),
                GeneralTitle = "form-formCommandCenter_tabMySector_reinforcementFromUser",
                IsUnclickable = false,
                Unit = unit
            }));
        }

        private IEnumerable<TroopInSectorItemContext> GetEnemyTroopsOwners(UserReadContext user)
        {
            List<Unit> unitsList = user.Units.GetUnits(UnitFilterTypeId.Troops, UnitFilterStateId.InThisSector, UnitFilterOwnerId.Enemy, TroopsOrderId.All).Where(unit => unit.StateInTargetSector != null).OrderBy(unit => unit.UnitId).ToList();
            // Enemy rows are unclickable and carry no amount or power, so Set shows "0" for the
            // total and zeros for each kind.
            return unitsList.Select((unit, i) => user.Make<TroopInSectorItemContext, TroopInSectorItemContext.Params>(new TroopInSectorItemContext.Params()
            {
                OwnerId = unit.OwnerUserId,
                FilterCategories = TroopsFilterCategories.EnemyInThisSector,
                GeneralTitle = "form-formCommandCenter_tabMySector_yourSectorIsUnderInvasion",
                IsUnclickable = true,
                Unit = unit
            }));
        }

        private IEnumerable<TroopInSectorItemContext> GetGeneralTroopsCategories(UserReadContext user)
        {
            // Each fixed row is owned by the current user. Its amount and power come from the two
            // helpers below, chosen by the row's category.
            return _troopsCategory.Select(category =>
                user.Make<TroopInSectorItemContext, TroopInSectorItemContext.Params>(new TroopInSectorItemContext.Params 
                { 
                    OwnerId = user.Id,
                    FilterCategories = (TroopsFilterCategories)category.Key,
                    GeneralTroopsAmount = GetTroopsAmoumt(user, (TroopsFilterCategories)category.Key),
                    TroopsPower = GetTroopsPower(user, (TroopsFilterCategories)category.Key),
                    GeneralTitle = category.Value,
                    IsUnclickable = false
                }));
        }

        /// <summary>
        /// The all-friendly amount is the troop capacity, read with a false argument and cast to
        /// int. The bunker amount is the count of troops in the bunker. Any other category gives 0.
        /// </summary>
        private int GetTroopsAmoumt(UserReadContext user, TroopsFilterCategories filter)
        {
            switch (filter)
            {
                case TroopsFilterCategories.AllFriendly:
                    return (int)user.Troops.Get().Capacity(false);
                case TroopsFilterCategories.ThisUserInBunker:
                    return user.Units.GetTroopsInBunkerAmount();
                default:
                    return 0;
            }
        }

        /// <summary>
        /// Starts from an empty payload, so any category other than the two handled here is scored
        /// as having no troops. The result is calculated with the current user's effects.
        /// </summary>
        private Dictionary<TroopsKindId, long> GetTroopsPower(UserReadContext user, TroopsFilterCategories filter)
        {
            TroopsPayload startTroops = new TroopsPayload();
            switch (filter)
            {
                case TroopsFilterCategories.AllFriendly:
                    startTroops.Troops = user.Troops.Get();
                    break;
                case TroopsFilterCategories.ThisUserInBunker:
                    // Bunker troops are rebuilt as a Troops value whose counts by type come from
                    // this user's units under the bunker order in this sector.
                    startTroops.Troops = new Troops()
                    {
                        CountByType = user.Units.GetTroopsScoreInSector(UnitFilterOwnerId.ThisUser, TroopsOrderId.Bunker)
                    };
                    break;
            }
            return user.EntityEffects.CalculateTroopsPower(startTroops, user.Id);
        }
    }
}
