/*
 * Turns social adviser messages, such as arriving resources and alliance events, into bindable
 * report state. Set lets the base class fill the common fields, maps several alliance message ids
 * onto fewer report types, and then fills the avatar from the first available note. It keeps the
 * alliance id and, for location notes, the map position for the two click handlers. ShowDetails
 * opens the embassy, and OnLocationImageClick moves the map.
 */
using System;
using Assets.Model.Base;
using Assets.Model.Base.Common.Localization;
using Assets.Model.Base.Gameplay.Messages.Data;
using Assets.ViewModel.Base.Common.Contextes;
using Assets.ViewModel.Base.Common.Navigation;
using Assets.ViewModel.Base.Controls;
using Assets.ViewModel.Base.Controls.MainScene.Map;
using Assets.ViewModel.Base.Forms.Embassy;

namespace Assets.ViewModel.Base.Forms.Advisers.AdvisersReportsItems
{
    public class SocialReportItemContext : BaseReportContext, IFakeableContext
    {
        public enum Type
        {
            ResourcesArrived,
            AllianceAccepted,
            AllianceDeclined,
            AllianceAchievementCompleted,
            AllianceRemoved,
            AllianceRankChanged,
        }

        public readonly AvatarExtendedContext AvatarContext = new AvatarExtendedContext();
        public readonly ResourcesContext Resources = new ResourcesContext();

        /// <summary>
        /// Recorded only when the avatar comes from a location note. OnLocationImageClick needs it
        /// to centre the map.
        /// </summary>
        private Model.Base.Gameplay.Map.MapPos _locationMapPos;
        /// <summary>
        /// Copied from every non-null message. A resources report without an alliance id does not
        /// open the embassy.
        /// </summary>
        private long? _allianceId;

        public SocialReportItemContext()
        {
        }

        public override void Set(Message message)
        {
            base.Set(message);
            if (message == null)
            {
                return;
            }
            _allianceId = message.Body.AllianceId;

            // Invites, accepted requests and new members all share the AllianceAccepted report.
            // Message types not listed here do not touch ReportType in this switch.
            switch (message.Body.TypeId)
            {
                case MessageTypeId.ResourcesArrived:
                    ReportType.Set((int)Type.ResourcesArrived);
                    Resources.Set(message.Body.Resources);
                    break;
                case MessageTypeId.AllianceInvited:
                case MessageTypeId.AllianceRequestAccepted:
                case MessageTypeId.AllianceMemberAdded:
                    ReportType.Set((int)Type.AllianceAccepted);
                    break;
                case MessageTypeId.AllianceRequestDeclined:
                    ReportType.Set((int)Type.AllianceDeclined);
                    break;
                case MessageTypeId.AllianceRemoved:
                case MessageTypeId.AllianceMemberDeleted:
                    ReportType.Set((int)Type.AllianceRemoved);
                    break;
                case MessageTypeId.AllianceRankChanged:
                case MessageTypeId.AllianceMemberRankChanged:
                    ReportType.Set((int)Type.AllianceRankChanged);
                    break;
            }

            // Notes are tried in the order user, location, raid location, and only the first one
            // present becomes the avatar. For example, a message with both a user and a location
            // note shows the user and leaves _locationMapPos unset.
            var notes = AdvisersReportHelper.GetNotes(message);
            if (notes.UserNote != null)
            {
                AvatarContext.Set(notes.UserNote);
            }
            else if (notes.LocationNote != null)
            {
                _locationMapPos = notes.LocationNote.MapPos;
                AvatarContext.Set(notes.LocationNote);
            }
            else if (notes.RaidLocation != null)
            {
                AvatarContext.Set(notes.RaidLocation);
            }
        }

        public void SetFake()
        {
            IsRead.Set(UnityEngine.Random.value > 0.5f);
            IsInEditMode.Set(false);
            DateTime.Set(System.DateTime.Now.ToString(Localizer.Instance.CurrentCulture.DateTimeFormat.ShortDatePattern + " " + Localizer.Instance.CurrentCulture.DateTimeFormat.ShortTimePattern));
            Message.Set("Меня взяли в клан НОНО");
            ReportType.Set(UnityEngine.Random.Range(0, Enum.GetNames(typeof(Type)).Length));
            Resources.Set(new Model.Base.Gameplay.Common.Resources(0, 200, 300, 400, 0, 0));
        }

        public override void ShowDetails()
        {
            base.ShowDetails();
            // Every report opens the embassy's building tab, except resource deliveries that have
            // no alliance id.
            if (ReportType.Value == (int) Type.ResourcesArrived && _allianceId == null)
            {
                return;
            }
            AppViewModel.Forms.Open(FormType.EmbassyForm, new EmbassyContext.State{TabToOpen = EmbassyContext.Tab.BuildingInfo});
        }

        public void OnLocationImageClick()
        {
            // Only resource reports whose avatar came from a location note can jump to the map.
            if (ReportType.Value != (int) Type.ResourcesArrived || _locationMapPos == null)
            {
                return;
            }

            AppViewModel.SceneManager.OpenMap(_locationMapPos, GlobalMapContext.GlobalMapStates.Normal, true);
            AppViewModel.Forms.Close();
        }
    }
}
