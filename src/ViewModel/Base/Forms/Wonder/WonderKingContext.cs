/*
 * Derives the king flags and the applied wonder bonus of one alliance, which is either a user's
 * alliance or an alliance given directly. The Set overloads store the user and alliance ids, with
 * -1 meaning none. They then mark the context dirty and resubscribe, because Subscribe listens
 * only for the note of the current alliance. Refresh shows the empty state when
 * TryGetNoteOrRequest yields no note. Otherwise it sets the king flags, the bonus and, when a user
 * is known, that user's own king status.
 */
using Assets.Model.Base.Gameplay;
using Assets.Model.Base.Gameplay.Alliances.Notes;
using Assets.Model.Base.Gameplay.Static;
using Assets.Model.Base.Gameplay.Static.Data;
using Assets.Model.Base.Gameplay.Users.Notes;
using Assets.ViewModel.Base.Common.Contextes;
using Assets.ViewModel.Base.Common.Contextes.Core;
using Assets.Model.Base;
using Assets.ViewModel.Base;
namespace Assets.ViewModel.Base.Forms.Wonder
{
    public class WonderKingContext : RefreshableContext
    {
        /// <summary>
        /// Emblem index shown for a king alliance; TrySetBonus does not replace it with the bonus
        /// kind for king alliances.
        /// </summary>
        private const int KingBonusEmblemIndex = 2;

        public readonly BoolProperty IsKingAlliance = new BoolProperty();
        public readonly BoolProperty HasAllianceWonderBonus = new BoolProperty();
        public readonly StringProperty AllianceWonderBonus = new StringProperty();
        public readonly BoolProperty HasAllianceWonderBonusEmblem = new BoolProperty();
        public readonly IntProperty AllianceWonderBonusEmblem = new IntProperty();
        public readonly BoolProperty HasAnAlliance = new BoolProperty();
        public readonly BoolProperty IsKingAllianceMember = new BoolProperty();
        public readonly BoolProperty IsKing = new BoolProperty();

        private long _userId = -1;
        private long _allianceId = -1;

        public WonderKingContext()
        {
        }

        protected override void Subscribe(UserReadContext user)
        {
            // With no alliance nothing is subscribed; a later Set resubscribes once an id is
            // known.
            if (_allianceId >= 0)
            {
                Subscriber.Enable<long>(AppModel.AllianceNotes.NoteAdded, id=>id==_allianceId);
            }
        }
        protected override void Refresh(UserReadContext user)
        {
            AllianceNote allianceNote;
            if (_allianceId < 0 || !AppModel.AllianceNotes.TryGetNoteOrRequest(_allianceId, out allianceNote))
            {
                SetEmpty();
                return;
            }

            IsKingAlliance.Set(allianceNote.IsKing);

            if (allianceNote.IsKing)
            {
                // The king emblem is set before TrySetBonus so a king alliance keeps it even when
                // no bonus applies, since SetEmptyBonus hides the emblem only for non-king
                // alliances.
                AllianceWonderBonusEmblem.Set(KingBonusEmblemIndex);
                HasAllianceWonderBonusEmblem.Set(true);
            }

            if (allianceNote.IsKing)
            {
                IsKing.Set(true);
            }

            if(TrySetBonus(allianceNote) == false)
                SetEmptyBonus();

            // When only an alliance was set, _userId is -1, so IsKingAllianceMember is not updated
            // here.
            if(_userId >= 0)
                SetUserInfo(allianceNote);
        }

        public void Set(UserNote userNote)
        {
            if (userNote != null)
            {
                _userId = userNote.Id;
                // A user with no alliance maps to -1, so HasAnAlliance is false and Refresh takes
                // the empty path.
                _allianceId = userNote.AllianceId ?? -1;
                HasAnAlliance.Set(_allianceId>=0);
            }

            MarkAsDirtyAndResubscribe();
        }

        public void Set(AllianceNote allianceNote)
        {
            if (allianceNote != null)
            {
                // The user id is cleared so that Refresh skips SetUserInfo for an alliance shown
                // on its own.
                _userId = -1;
                _allianceId = allianceNote.Id;
            }

            MarkAsDirtyAndResubscribe();
        }

        private void SetEmpty()
        {
            IsKingAlliance.Set(false);
            SetUserHasNoKingData();
            SetEmptyBonus();
        }

        private void SetUserInfo(AllianceNote note)
        {
            if (note.IsKing)
            {
                IsKingAllianceMember.Set(true);
                // Only the owner of a king alliance is the king; other members get
                // IsKingAllianceMember alone.
                IsKing.Set(note.OwnerUserId == _userId);
            }
            else
            {
                SetUserHasNoKingData();
            }
        }

        private void SetUserHasNoKingData()
        {
            IsKingAllianceMember.Set(false);
            IsKing.Set(false);
        }

        private bool TrySetBonus(AllianceNote allianceNote)
        {
            if (!allianceNote.AppliedWonderBonus.HasValue)
                return false;

            WonderBonus bonus = StaticData.Current.WonderData.GetWonderBonus(allianceNote.AppliedWonderBonus.Value);
            if (bonus == null)
                return false;

            if (!allianceNote.IsKing)
            {
                AllianceWonderBonusEmblem.Set((int)bonus.Kind);
            }

            HasAllianceWonderBonus.Set(true);
            HasAllianceWonderBonusEmblem.Set(true);

            AllianceWonderBonus.Set(bonus.Name);
            return true;
        }

        private void SetEmptyBonus()
        {
            HasAllianceWonderBonus.Set(false);
            // IsKingAlliance must be set before this runs: a king alliance keeps its emblem shown,
            // as in Refresh, while SetEmpty clears the flag first so the emblem is hidden.
            if (!IsKingAlliance.Value)
                HasAllianceWonderBonusEmblem.Set(false);
        }
    }
}
