/*
 * Backs a popup about one user occupying another, built from an invader note and a target note.
 * Set(State) compares the incoming notes with the stored ones by reference, raises a changed flag
 * for each one that differs and marks the context dirty. Refresh pushes only the flagged notes
 * into the child contexts, then works out three things for the reading user: recon permission,
 * help-request availability and their role. The troop actions all go through TrySendTroops: an
 * interaction check, an optional newbie warning, then the popup closes and the send-troops form
 * opens. OnHelpClick asks for confirmation and posts an alliance wall message tagged with the
 * invader note id.
 */
namespace Assets.ViewModel.Base.Popups
{
    using System.Linq;

    using Assets.Model.Base;
    using Assets.Model.Base.Gameplay.Alliances.Data;
    using Assets.Model.Base.Gameplay.Alliances.Commands;
    using Assets.Model.Base.Gameplay.Units;
    using Assets.Model.Base.Gameplay.Troops;
    using Assets.Model.Base.Gameplay;
    using Assets.Model.Base.Gameplay.Users.Data;
    using Assets.Model.Base.Gameplay.Users.Notes;
    using Assets.Model.Base.Gameplay.Common;
    using Assets.Model.Base.Common.Localization;
    using Assets.Model.Base.Gameplay.Map;
    using Assets.ViewModel.Base.Controls;
    using Assets.ViewModel.Base.Common.Contextes;
    using Assets.ViewModel.Base.Common.Contextes.Core;
    using Assets.ViewModel.Base.Common.Misc;
    using Assets.ViewModel.Base.Controls.MainScene.Map;
    using Assets.Views.Base.Forms;
    using Assets.ViewModel.Base.Forms.Mail;

    public class OccupationMenuContext : PopupContextRefreshable<OccupationMenuContext.State>
    {
        public readonly BoolProperty  CanReconUser            = new BoolProperty();
        public readonly UserNoteContext UserInvader           = new UserNoteContext();
        public readonly CoordinatesContext InvaderCoordinates = new CoordinatesContext();
        public readonly UserNoteContext UserTarget            = new UserNoteContext();
        public readonly Property<OccupationViewerState> ViewerState = new Property<OccupationViewerState>();
        public readonly BoolProperty CanCreateHelpRequest           = new BoolProperty();

        /// <summary>
        /// Last notes given to Set; they are compared by reference to decide whether anything
        /// changed, and either may be null.
        /// </summary>
        protected UserNote InvaderNote;
        protected UserNote TargetNote;

        /// <summary>
        /// Raised in Set and cleared in Refresh after the matching child contexts are updated, so
        /// an unchanged note is not pushed again.
        /// </summary>
        public bool InvaderNoteChanged { get; private set; }
        public bool TargetNoteChanged { get; private set; }

        public OccupationMenuContext()
        {
            // Opening the invader's alliance info from the avatar emblem closes this popup first.
            UserInvader.AvatarContext.AllianceEmblem.AllianceInfoOpening += ClosePopup;
        }

        /// <summary>
        /// -1 stands for "no note"; OccupatorNoteId is also the GroupingTag of the help-request
        /// wall message.
        /// </summary>
        public long OccupatorNoteId { get { return InvaderNote != null ? InvaderNote.Id : -1; } }
        public long TargetNoteId { get { return TargetNote != null ? TargetNote.Id : -1; } }
        
        /// <summary>
        /// The other party from the current user's side, e.g. invader 7 and target 9: user 7 gives
        /// 9, while user 9 or an outsider 3 both give 7.
        /// </summary>
        private long EnemyId
        {
            get
            {
                return UserInvader.UserId == AppModel.UserId ? UserTarget.UserId : UserInvader.UserId;
            }
        }

        protected override bool NullableState 
        { 
            get { return false; }
        }

        protected override void Set()
        {
            Set(CurrentState);
        }

        public virtual void Set(State state)
        {
            // When both notes are the same references, nothing is flagged and no resubscription
            // happens.
            if (InvaderNote == state.Invader &&
                TargetNote == state.Target)
                return;

            // Flags are only raised here, so a change not yet refreshed stays pending across later
            // Set calls.
            if (InvaderNote != state.Invader)
            {
                InvaderNoteChanged = true;
                InvaderNote = state.Invader;
            }

            if (TargetNote != state.Target)
            {
                TargetNoteChanged = true;
                TargetNote = state.Target;
            }

            MarkAsDirtyAndResubscribe();
        }

        protected override void Refresh(UserReadContext user)
        {
            if (InvaderNoteChanged)
            {
                UserInvader.Set(InvaderNote);
                InvaderCoordinates.Set(InvaderNote);
                InvaderNoteChanged = false;
            }

            if (TargetNoteChanged)
            {
                UserTarget.Set(TargetNote);
                TargetNoteChanged = false;
            }

            // Recon is allowed when the resident user context belongs to the current user, or when
            // the notes say the invader can be attacked.
            CanReconUser.Set(
                AppModel.ResidentUserContext.Id == AppModel.UserId ||
                AppModel.UserNotes.CanAttackThisUser(InvaderNote, user));

            // Only one help request per occupation: it is offered while no wall message carries
            // this OccupatorNoteId as its tag (-1 with no invader note).
            CanCreateHelpRequest.Set(
                user.Alliance.HasAlliance &&
                user.Alliance.Wall.Messages.FirstOrDefault(m => m.GroupingTag == OccupatorNoteId) == null);

            // The invader test comes first; a user matching neither note is a Stranger.
            ViewerState.Set(InvaderNote != null && InvaderNote.Id == user.Id ? OccupationViewerState.Invader :
                            TargetNote   != null && TargetNote.Id   == user.Id ? OccupationViewerState.Target  :
                                                                                 OccupationViewerState.Stranger);
        }

        private void TrySendTroops(TroopsOrderId orderId, long targetId, bool checkNewbie = true)
        {
            using (UserReadContext user = AppModel.ReadUser())
            {
                // A false check result ends here; with checkNewbie the send happens only through
                // the warning helper's callback, using the enemy's note.
                AppViewModel.UserInteractions.CheckAction(user, MapObjectTypeId.UserOrLocation, targetId, orderId, result =>
                {
                    if (!result)
                        return;

                    if (checkNewbie)
                    {
                        TroopsSendingHelper.CheckAndWarnNewbie(
                            AppModel.UserNotes[EnemyId],
                            orderId,
                            () => SendTroops(orderId, targetId)
                        );
                    }
                    else
                    {
                        SendTroops(orderId, targetId);
                    }

                });
            }
        }

        private void SendTroops(TroopsOrderId orderId, long targetUserId)
        {
            // The popup is closed before the send form opens.
            ClosePopup();

            // Return goes through ReturnFromTarget; every other order uses ForwardSending with the
            // order id.
            if (orderId == TroopsOrderId.Return)
                SendTroopsForm.ReturnFromTarget(targetUserId);
            else
                SendTroopsForm.ForwardSending(targetUserId, orderId);
        }

        public void Liberate()
        {
            // A target viewer liberates themself; anyone else aims at the target note id, which is
            // -1 when there is no target note.
            long userId = (ViewerState.Value != OccupationViewerState.Target) ? TargetNoteId : AppModel.UserId;
            TrySendTroops(TroopsOrderId.Liberation, userId);
        }


        public void Recon()
        {
            // Same choice as Liberate, but with the UserTarget context's id instead of the note
            // id.
            long locationOrUser = (ViewerState.Value != OccupationViewerState.Target) ? UserTarget.UserId : AppModel.UserId;
            TrySendTroops(TroopsOrderId.Intelligence, locationOrUser, checkNewbie : false);
        }

        public void Reinvade()
        {
            // Reinvade, Reinforce and Recall all aim at the target user; only Reinforce and Recall
            // run the newbie check.
            TrySendTroops(TroopsOrderId.Occupation, UserTarget.UserId, checkNewbie : false);
        }

        public void Reinforce()
        {
            TrySendTroops(TroopsOrderId.Reinforcement, UserTarget.UserId, checkNewbie : true);
        }

        public void Recall()
        {
            TrySendTroops(TroopsOrderId.Return, UserTarget.UserId, checkNewbie : true);
        }

        public void OnOpenDialogClick()
        {
            ClosePopup();
            AppViewModel.Forms.Open(FormType.MailDialogForm, new MailDialogFormContext.State { DialogUserId = UserInvader.UserId });
        }

        public void OnHelpClick()
        {
            using (var user = AppModel.ReadUser())
            {
                // The wall limit is checked before asking; when it is reached, a notification is
                // pushed and no dialog opens.
                if (user.Alliance.Wall.IsLimitReached(WallMessageGroupId.Troops))
                {
                    AppModel.Notifications.Push("forms-clanForm_privateAskItemsLimitReached", NotificationGroupId.None);
                    return;
                }
            }

            AppViewModel.Dialogs.OpenMessageBox(
                Localizer.Instance.Localize("forms-clanBoard_sendRequestAlert"),
                new ButtonContext.AlertButtonData[]
                {
                    new ButtonContext.AlertButtonData { Type = DialogResult.Yes },
                    new ButtonContext.AlertButtonData { Type = DialogResult.No }
                },
                result =>
                {
                    // Any answer other than Yes drops the request.
                    if (result != DialogResult.Yes)
                        return;

                    MapPosStruct? mapPos = InvaderCoordinates.MapPos;
                    var message = new AllianceWallMessage
                    {
                        TypeId = WallMessageTypeId.TroopsRequestLiberationAuto,
                        MapPos = mapPos.HasValue ? new MapPos(mapPos.Value.X, mapPos.Value.Y) : null,
                        Icon = WallMessageIconTypeId.Occupation,
                        GroupId = WallMessageGroupId.Troops,
                        GroupingTag = OccupatorNoteId,
                    };
                    // The popup closes only when the wall command succeeds.
                    new AllianceWallAddCmd(message)
                        .IfOk(cmd => ClosePopup())
                        .Execute();
                }
            );
        }

        public void ClosePopup()
        {
            // A synchronous close, so the opener reacts to it at once.
            Close(true);
        }

        public class State
        {
            public UserNote    Invader;
            public UserNote    Target;

            public State(UserNote invader, UserNote target)
            {
                Invader  = invader;
                Target   = target;
            }
        }

        /// <summary>
        /// Role of the reading user, chosen in Refresh by matching their id to the invader or the
        /// target note.
        /// </summary>
        public enum OccupationViewerState
        {
            Stranger,
            Invader,
            Target
        }
    }
}
