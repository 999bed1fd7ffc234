/*
 * Chooses which model events refresh a user note on the map: the local player's unit position,
 * level and alliance changes, another user's alliance notes, or none when UserId is 0.
 */
namespace Assets.ViewModel.Base.Controls {
    using Model.Base;
    using Model.Base.Gameplay;

    public class MapUserNoteContext : UserNoteContext {
        public MapUserNoteContext() {
        }

        protected override void Subscribe(UserReadContext user) {
            if (this.UserId == AppModel.UserId) {
                this.Subscriber.EnableNoAlloc(user.Units.OnMapPosChanged);
                this.Subscriber.EnableNoAlloc(user.Experience.OnLevelChanged);
                this.Subscriber.EnableNoAlloc(user.Alliance.OnChanged);
            }
            else if (this.UserId != 0) {
                this.Subscriber.EnableNoAlloc(AppModel.AllianceNotes.NotesChanged);
            }
        }
    }
}
