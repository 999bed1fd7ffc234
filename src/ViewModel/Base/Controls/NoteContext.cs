/*
 * Fills one shared set of note properties (type code, display name, coordinates and avatar) from
 * several note sources, so a view can show user, location, battle-report and raid notes the same
 * way. Every Set overload goes through SetMapInfo and then hands the same source to the avatar
 * context. A null source falls back to Reset.
 */
using Assets.Model.Base.Gameplay.Locations.Notes;
using Assets.Model.Base.Gameplay.Raids.Data;
using Assets.Model.Base.Gameplay.Users.Notes;
using Assets.ViewModel.Base.Common.Contextes;
using Assets.ViewModel.Base.Common.Contextes.Core;
using Assets.Model.Base.Gameplay.Map;
using Assets.Model.Base.Common.Localization;
using Assets.Model.Base.Gameplay.Troops;

namespace Assets.ViewModel.Base.Controls {
    public class NoteContext : SimpleContext, IFakeableContext, ISettableContext<UserNote>, ISettableContext<LocationNote>, ISettableContext<RaidLocation> {
        /// <summary>
        /// These values reach NoteType as ints: 0 for a user, 1 for a location and 2 for a raid;
        /// Reset uses -1, which is outside this range.
        /// </summary>
        private enum Type {
            UserNote,
            LocationNote,
            RaidLocationNote
        }

        public readonly StringProperty Name = new StringProperty();

        public readonly IntProperty NoteType = new IntProperty();

        public readonly AvatarExtendedContext AvatarContext = new AvatarExtendedContext();

        public readonly CoordinatesContext Coordinates = new CoordinatesContext();
        public void Set(UserNote note) {
            if (note != null) {
                SetMapInfo((int)Type.UserNote, note.UserName, note.MapPos);
                AvatarContext.Set(note);
            }
            else {
                Reset();
            }
        }

        public void Set(LocationNote note) {
            if (note != null) {
                SetMapInfo((int)Type.LocationNote, note.Name, note.MapPos);
                AvatarContext.Set(note);
            }
            else {
                Reset();
            }
        }

        /// <summary>
        /// Battle report locations are shown with the LocationNote type, using the report's Name
        /// and Pos.
        /// </summary>
        public void Set(BattleResult.LocationReportInfo mine) {
            if (mine != null) {
                SetMapInfo((int)Type.LocationNote , mine.Name, mine.Pos);
                AvatarContext.Set(mine);
            }
            else {
                Reset();
            }
        }

        public void Set(RaidLocation note) {
            if (note != null) {
                SetMapInfo((int)Type.RaidLocationNote, note.Type.Name, note.MapPos);
                AvatarContext.Set(note);
            }
            else {
                Reset();
            }
        }

        /// <summary>
        /// Morgana and shadow entries have no map position, so Coordinates is set with null.
        /// </summary>
        public void SetMorgana() {
            this.SetMapInfo((int) Type.UserNote, Localizer.Instance.Localize("forms-formLegend_morgana"), null);
            this.AvatarContext.SetMorgana();
        }

        /// <summary>
        /// Sets a fixed literal name, the coordinates (123, 321) and the Morgana avatar for
        /// IFakeableContext.
        /// </summary>
        public void SetFake() {
            this.SetMapInfo((int)Type.UserNote, "Логово пожирателей мозга", new MapPos(123, 321));
            this.AvatarContext.SetMorgana();
        }

        public void SetShadow() {
            this.SetMapInfo((int)Type.UserNote, Localizer.Instance.Localize("controls-userAvatar_shadowUnitsName"), null);
            this.AvatarContext.SetShadow();
        }

        /// <summary>
        /// Omits mapPos, so its default of null clears the coordinates.
        /// </summary>
        public void Reset() {
            this.SetMapInfo(-1, "???");
            this.AvatarContext.SetMorgana();
        }
        
        private void SetMapInfo(int noteType, string noteName, MapPos mapPos = null) {
            this.NoteType.Set(noteType);
            // A null name becomes the empty string, so Name never holds null.
            this.Name.Set(noteName ?? string.Empty);
            this.Coordinates.Set(mapPos);
        }
    }
}
