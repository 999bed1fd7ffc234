/*
 * Shows the clan wall's help requests as four lists, one per wall message group, and rebuilds them
 * whenever the wall's messages change. Each time the tab is enabled, edit mode is turned off and
 * every message of the four groups is marked read. Refresh also records whether the user leads the
 * clan. ApplyEditMode hands that flag and the edit state to every item, so each item decides what
 * may be deleted. Toggling edit mode re-applies it to the current items without reloading the
 * lists.
 */
using System.Linq;
using Assets.Model.Base;
using Assets.Model.Base.Gameplay;
using Assets.Model.Base.Gameplay.Alliances.Data;
using Assets.ViewModel.Base.Common.Contextes;
using Assets.ViewModel.Base.Common.Contextes.Core;
using Assets.ViewModel.Base.Forms.Clans.ClanBoard;

namespace Assets.ViewModel.Base.Forms.Clans
{
    /// <summary>
    /// The clan's help tab: the members' requests for resources, troops, drawings and other help,
    /// one list per kind. In edit mode the lead may delete any request and a member his own.
    /// Opening the tab marks those messages read.
    /// </summary>
    public class ClanHelpEventsContext : RefreshableContext
    {
        public readonly Collection<PrivateResourceAskItem> ResourceRequests = new Collection<PrivateResourceAskItem>();
        public readonly Collection<PrivateAskReinforcementItem> TroopsRequests = new Collection<PrivateAskReinforcementItem>();
        public readonly Collection<PrivateDraftAskItem> DrawingRequests = new Collection<PrivateDraftAskItem>();
        public readonly Collection<PrivateAskOtherItem> OtherRequests = new Collection<PrivateAskOtherItem>();
        public readonly BoolProperty IsEmpty = new BoolProperty();
        public readonly BoolProperty IsEditMode = new BoolProperty();

        /// <summary>
        /// Cached by Refresh so that OnEditClick can re-apply edit mode between refreshes; it is
        /// false until the first Refresh.
        /// </summary>
        private bool _isClanLead;

        protected override void OnEnabled()
        {
            // Reset each time the tab opens, so the tab never opens in edit mode.
            IsEditMode.Set(false);
            MarkGroupsAsRead(WallMessageGroupId.Resources, WallMessageGroupId.Troops, WallMessageGroupId.Drawings, WallMessageGroupId.Other);
        }

        protected override void Subscribe(UserReadContext user)
        {
            Subscriber.Enable(user.Alliance.Wall.MessagesCollectionChanged);
        }

        protected override void Refresh(UserReadContext user)
        {
            _isClanLead = user.Alliance.IsAllianceLead;
            ResourceRequests.Set<PrivateResourceAskItem, AllianceWallMessage>(user.Alliance.Wall.GetMessages(WallMessageGroupId.Resources));
            TroopsRequests.Set<PrivateAskReinforcementItem, AllianceWallMessage>(user.Alliance.Wall.GetMessages(WallMessageGroupId.Troops));
            DrawingRequests.Set<PrivateDraftAskItem, AllianceWallMessage>(user.Alliance.Wall.GetMessages(WallMessageGroupId.Drawings));
            OtherRequests.Set<PrivateAskOtherItem, AllianceWallMessage>(user.Alliance.Wall.GetMessages(WallMessageGroupId.Other));
            // True only when all four lists are empty.
            IsEmpty.Set(ResourceRequests.Count + TroopsRequests.Count + DrawingRequests.Count + OtherRequests.Count == 0);
            // Re-applied after every rebuild so the freshly set items match the current edit mode
            // and lead flag.
            ApplyEditMode();
        }

        public void OnEditClick()
        {
            IsEditMode.Set(!IsEditMode.Value);
            ApplyEditMode();
        }

        private void ApplyEditMode()
        {
            foreach (var item in ResourceRequests)
                item.SetEditMode(IsEditMode.Value, _isClanLead);
            foreach (var item in TroopsRequests)
                item.SetEditMode(IsEditMode.Value, _isClanLead);
            foreach (var item in DrawingRequests)
                item.SetEditMode(IsEditMode.Value, _isClanLead);
            foreach (var item in OtherRequests)
                item.SetEditMode(IsEditMode.Value, _isClanLead);
        }

        /// <summary>
        /// Marks every wall message of the groups read, so the clan tab counters drop to zero.
        /// </summary>
        internal static void MarkGroupsAsRead(params WallMessageGroupId[] groups)
        {
            // Does nothing while the app model is inactive or when the user has no alliance.
            if (!AppModel.IsActive)
                return;

            using (var user = AppModel.EditUserOrUseCurrent())
            {
                if (!user.Alliance.HasAlliance)
                    return;

                // The messages of all the given groups are first gathered into a list, and only
                // then marked read one by one through the editable user.
                foreach (var message in groups.SelectMany(g => user.Alliance.Wall.GetMessages(g)).ToList())
                    user.Alliance.Wall.MarkMessageAsRead(message.Id);
            }
        }
    }
}
