/*
 * Abstract base for global-map contexts that show a tower location described by a LocationNote,
 * exposing display flags and texts for the view. While enabled, it follows the map's mode through
 * GlobalMapStateOnChange, and OnDisabled removes that handler. Subscribe refreshes the context
 * when its own note changes. When the note names an occupying alliance that is not yet in
 * AppModel.AllianceNotes, it also requests that alliance and refreshes once its note is added.
 */
using Assets.Model.Base;
using Assets.Model.Base.Gameplay.Locations.Notes;
using Assets.ViewModel.Base.Common.Contextes.Core;
using Assets.ViewModel.Base.Forms.Embassy.Emblem;
using Debug = UnityEngine.Debug;


namespace Assets.ViewModel.Base.Controls.MainScene.Map
{
    public abstract class GlobalMapBaseTowerLocationContext : GlobalMapItemContext<LocationNote>
    {
        public readonly Property<TowerLocationView> View = new Property<TowerLocationView>();
        public readonly AllianceEmblemContext AllianceEmblem = new AllianceEmblemContext();
        public readonly StringProperty GlobalMapImageProperty = new StringProperty();
        public readonly IntProperty AllianceEmblemScaleIndex = new IntProperty();
        public readonly StringProperty AvatarAbr = new StringProperty();
        public readonly BoolProperty IsTowersMode = new BoolProperty();
        public readonly BoolProperty HasPlayerOwner = new BoolProperty();
        public readonly BoolProperty ShowTowerIcon = new BoolProperty();
        public readonly BoolProperty ShowAllianceLogo = new BoolProperty();
        public readonly BoolProperty ShowWonderIcon = new BoolProperty();
        public readonly StringProperty MapPos = new StringProperty();

        protected override void OnEnabled()
        {
            AppViewModel.SceneManager.MapSceneContext.GlobalMap.GlobalMapMode.OnChange += GlobalMapStateOnChange;
        }

        protected override void OnDisabled()
        {
            AppViewModel.SceneManager.MapSceneContext.GlobalMap.GlobalMapMode.OnChange -= GlobalMapStateOnChange;
        }

        protected override void Subscribe(Model.Base.Gameplay.UserReadContext user)
        {
            // Without a note there is nothing to follow, so no refresh events are enabled.
            if (Note == null)
                return;

            // The filter passes only change events for this context's own note id.
            this.Subscriber.Enable(AppModel.LocationNotes.NoteChanged, (long id) => NoteId == id);

            if (Note.OccupantAllianceId.HasValue && !AppModel.AllianceNotes.Contains(Note.OccupantAllianceId.Value))
            {
                this.Subscriber.Enable(AppModel.AllianceNotes.NoteAdded, id => id == Note.OccupantAllianceId.Value);
                AppModel.AllianceNotes.DelayedRequest(Note.OccupantAllianceId.Value);
            }
        }
        public virtual void GlobalMapStateOnChange()
        {
            IsTowersMode.Set(AppViewModel.SceneManager.MapSceneContext.GlobalMap.GlobalMapState == GlobalMapContext.GlobalMapStates.Towers);
            // The tower icon and the alliance logo are mutually exclusive. In Towers mode, an
            // owned tower shows the logo and an unowned one shows the icon; outside Towers mode
            // both are hidden. HasPlayerOwner is read as it stands, so it must be set before this
            // runs.
            ShowTowerIcon.Set(IsTowersMode.Value && !HasPlayerOwner.Value);
            ShowAllianceLogo.Set(IsTowersMode.Value && HasPlayerOwner.Value);
        }
        public class TowerLocationView
        {
            public long TowerId;
            public string Name;
            public string MapPos;
            public int Level;
            public string LevelString;
        }
    }
}
