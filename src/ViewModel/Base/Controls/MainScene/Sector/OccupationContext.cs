/*
 * Tracks the occupation shown on the sector from an invader id and a target id. Set looks up both
 * users' notes: a found invader turns OccupationIsGoing on and fills the avatar, and a null state
 * or unknown invader turns it off. OnClick opens the occupation popup with the stored notes.
 */
using Assets.Model.Base;
using Assets.Model.Base.Gameplay.Users.Notes;
using Assets.ViewModel.Base.Common.Contextes;
using Assets.ViewModel.Base.Common.Contextes.Core;
using Assets.ViewModel.Base.Popups;

namespace Assets.ViewModel.Base.Controls.MainScene.Sector
{
    public class OccupationContext : RefreshableContext, ISettableContext<OccupationContext.State>
    {
        public class State
        {
            public long InvaderId;

            public long TargetId;

            public State(long invaderId, long targetId)
            {
                InvaderId = invaderId;
                TargetId = targetId;
            }
        }

        private UserNote _userInvader;
        private UserNote _userTarget;

        public readonly BoolProperty OccupationIsGoing = new BoolProperty();
        public readonly AvatarContext AvatarContext = new AvatarContext();

        /// <summary>
        /// A found invader turns the flag on and stores the target note, whose lookup result is not
        /// checked; an unknown invader clears the invader and the avatar.
        /// </summary>
        public void Set(OccupationContext.State state)
        {
            if (state == null)
            {
                OccupationIsGoing.Set(false);
                _userInvader = null;
                _userTarget = null;
            }
            else
            {
                UserNote note = AppModel.UserNotes[state.InvaderId];
                if (note != null)
                {
                    OccupationIsGoing.Set(true);
                    _userInvader = note;
                    AvatarContext.Set(_userInvader);
                    UserNote note2 = AppModel.UserNotes[state.TargetId];
                    _userTarget = note2;
                }
                else
                {
                    OccupationIsGoing.Set(false);
                    _userInvader = null;
                    AvatarContext.Set(null);
                }
            }
        }

        /// <summary>
        /// Passes the notes stored by the last Set call, which are null after a clearing call.
        /// </summary>
        public void OnClick()
        {
            AppViewModel.Popups.Open(PopupType.OccupationPopup, new OccupationMenuContext.State(_userInvader, _userTarget));
        }
    }
}
