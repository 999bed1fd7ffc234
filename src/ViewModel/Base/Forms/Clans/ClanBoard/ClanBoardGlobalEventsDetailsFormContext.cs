using Assets.Model.Base;
using Assets.Model.Base.Common.Misc;
using Assets.Model.Base.Gameplay;
using Assets.Model.Base.Gameplay.Alliances.Data;
using Assets.ViewModel.Base.Common.Contextes.Core;

namespace Assets.ViewModel.Base.Forms.Clans.ClanBoard
{
    /// <summary>
    /// Details of one global event of the clan board: its title, icon, creator and description,
    /// with the coordinates in the text made clickable. Next and previous step through the
    /// global events, ordered by event time.
    /// </summary>
    public class ClanBoardGlobalEventsDetailsFormContext : GlobalEventsContextBase
    {
        private readonly TextCoordinatesFinder _coordsFinder = new TextCoordinatesFinder();

        public readonly StringProperty Title = new StringProperty();
        public readonly StringProperty Description = new StringProperty();
        public readonly IntProperty IconIndex = new IntProperty();
        public readonly StringProperty CreatorName = new StringProperty();

        protected override WallMessageTypeId MessageTypeId { get { return WallMessageTypeId.GlobalEvent; } }
        protected override FormType FormType { get { return FormType.ClanBoardGlobalEventDetailsForm; } }

        protected override void Refresh(UserReadContext user)
        {
            base.Refresh(user);

            AllianceWallMessage item = user.Alliance.Wall.GetMessage(CurrentState.MessageId);
            if (item == null)
                return;

            Title.Set(item.Title);
            IconIndex.Set((int)item.Icon);

            // A creator with no user note (no longer known) shows no name.
            var note = AppModel.UserNotes[item.CreatorId];
            CreatorName.Set(note != null ? note.UserName : string.Empty);

            _coordsFinder.SetText(item.Description);
            Description.Set(_coordsFinder.GetProcessedString());
        }

        public void OnMessageClick()
        {
            _coordsFinder.OnCoordsClick();
        }

        public override void OnBackClick()
        {
            if (AppViewModel.CloseOpenedPopupOnBackClick())
                return;

            AppViewModel.Forms.OpenPreviousToType(FormType.ClanForm);
        }
    }
}
