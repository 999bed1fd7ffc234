/*
 * Shows who holds a wonder location: Set stores the location id, and Refresh reads the wonder
 * note. When an alliance occupies the wonder, Refresh fills the occupation time and requests that
 * alliance's note. The note arrives through the SetAllianceInfo callback, which fills the alliance
 * name and emblem and then resolves the leader's name. The name comes from the user notes cache or
 * from a fetch command that shows ShowOverlay while it runs.
 */
using System;
using Assets.Model.Base.Common.Localization;
using Assets.Model.Base.Gameplay;
using Assets.Model.Base.Gameplay.Locations.Notes;
using Assets.Model.Base.Gameplay.Locations.Wonder;
using Assets.Model.Base.Gameplay.Users;
using Assets.ViewModel.Base.Common.Contextes;
using Assets.ViewModel.Base.Common.Contextes.Core;
using Assets.ViewModel.Base.Forms.Embassy.Emblem;
using Assets.Model.Base;
using Assets.ViewModel.Base;
namespace Assets.ViewModel.Base.Forms.Wonder
{
    public class WonderInfoTabContext : RefreshableContext
    {
        private long _id;

        public readonly StringProperty OwnerAlliance = new StringProperty();
        public readonly StringProperty OwnerAllianceLeader = new StringProperty();
        public readonly DoubleProperty OccupationTime = new DoubleProperty();
        public readonly AllianceEmblemContext AllianceEmblem = new AllianceEmblemContext();
        public readonly BoolProperty HasOwner = new BoolProperty();
        public readonly BoolProperty ShowOverlay = new BoolProperty(false);

        public WonderInfoTabContext()
        {
        }

        public void Set(long locationId)
        {
            // Setting the same id again returns before MarkAsDirty, so repeated calls do no work.
            if (_id == locationId)
                return;

            _id = locationId;
            MarkAsDirty();
        }

        /// <summary>
        /// Подписка на события модели, которые могут привести к изменению закешированных данных.
        /// </summary>
        protected override void Subscribe(UserReadContext user)
        {
            Subscriber.Enable(user.Locations.LocationsChanged);
            Subscriber.Enable(user.Alliance.OnChanged);
            // Note changes count only for the wonder whose id is held in _id; changes to other
            // locations are filtered out.
            Subscriber.Enable<long>(AppModel.LocationNotes.NoteChanged, locationId => locationId == _id);
        }

        /// <summary>
        /// Обновление данных по требованию.
        /// </summary>
        protected override void Refresh(UserReadContext user)
        {
            var wonder = AppModel.LocationNotes.GetWonderById(_id);

            // With no occupant only HasOwner is cleared; the alliance, leader and time properties
            // keep their earlier values.
            if (!wonder.OccupantAllianceId.HasValue)
            {
                HasOwner.Set(false);
                return;
            }

            HasOwner.Set(true);

            // A negative occupant id still counts as an owner but skips the alliance request, so
            // name, emblem and leader are not refreshed; the occupation time is set either way.
            if (wonder.OccupantAllianceId.Value >= 0)
            {
                AppModel.AllianceNotes.Request(wonder.OccupantAllianceId.Value, SetAllianceInfo);
            }

            OccupationTime.Set(WonderManager.GetOccupationTime(wonder));
        }

        private void SetAllianceInfo(Assets.Model.Base.Gameplay.Alliances.Notes.AllianceNote note)
        {
            OwnerAlliance.Set(note.Name);
            AllianceEmblem.Set(note);
            SetAllianceLeadName(note.OwnerUserId);
        }

        private void SetAllianceLeadName(long leadId)
        {
            // A cached leader name is used at once; otherwise the name is read from UserNotes only
            // after the fetch command reports success.
            if (AppModel.UserNotes.Contains(leadId))
            {
                OwnerAllianceLeader.Set(AppModel.UserNotes[leadId].UserName);
            }
            else
            {
                var cmd = new Assets.Model.Base.Gameplay.Users.Notes.UserGetNotesCmd(new System.Collections.Generic.List<long>() { leadId });
                cmd.IfStarting(c => ShowOverlay.Set(true))
                    .IfOk(c => OwnerAllianceLeader.Set(AppModel.UserNotes[leadId].UserName))
                    .IfFinished(c => ShowOverlay.Set(false)).Execute();
            }
        }
    }
}
