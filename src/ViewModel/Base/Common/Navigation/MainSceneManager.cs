/*
 * Holds the contexts of the main, map and UI scenes and moves the player between the global map
 * and the sector view. The OpenMap overloads narrow down to the MapPosStruct one. That overload
 * requests own locations, sets the map mode and position, disables the sector and prepares the UI
 * before it optionally switches scene. OpenSector prepares the UI for the sector and enables it,
 * and Reset replaces all three contexts with new instances.
 */
using System.Collections.Generic;
using Assets.Model.Base;
using Assets.Model.Base.Common.Localization;
using Assets.Model.Base.Gameplay;
using Assets.Model.Base.Gameplay.Locations;
using Assets.Model.Base.Gameplay.Map;
using Assets.ViewModel.Base.Controls.MainScene;
using Assets.ViewModel.Base.Controls.MainScene.Map;
using Assets.ViewModel.Base.Controls.MainScene.Sector;
using Assets.ViewModel.Base.Controls.MapScene;
using Assets.ViewModel.Base.Controls.UIScene;
using Assets.ViewModel.Base.Popups;

namespace Assets.ViewModel.Base.Common.Navigation
{
    public class MainSceneManager
    {
        /// <summary>
        /// Reset assigns new objects to these public fields, so references kept elsewhere stay on
        /// the old instances.
        /// </summary>
        public MainSceneContext MainSceneContext = new MainSceneContext();
        public MapSceneContext MapSceneContext = new MapSceneContext();
        public UISceneContext UiSceneContext = new UISceneContext();

        /// <summary>
        /// The scene contexts seen as one: the global map lives in the map scene's context and the
        /// sector in the main scene's.
        /// </summary>
        public MainSceneManager Context { get { return this; } }
        public GlobalMapContext GlobalMap { get { return MapSceneContext.GlobalMap; } }
        public SectorContext Sector { get { return MainSceneContext.Sector; } }

        /// <summary>
        /// Uses the current user's stored map position when the model is active, and passes null on
        /// otherwise.
        /// </summary>
        public void OpenMap(
            GlobalMapContext.GlobalMapStates mapMode = GlobalMapContext.GlobalMapStates.Normal, bool switchToMapScene = true)
        {
            MapPos mapPos = null;
            if (AppModel.IsActive)
            {
                mapPos = AppModel.UserNotes[AppModel.UserId].MapPos;
            }
            OpenMap(mapPos, mapMode, switchToMapScene);
        }

        public void OpenMap(MapPos pos,
            GlobalMapContext.GlobalMapStates mapMode = GlobalMapContext.GlobalMapStates.Normal, bool switchToMapScene = true)
        {
            bool userIsInMapNow;
            // The using block releases the read context before any dialog opens.
            using (UserReadContext user = AppModel.ReadUserOrUseCurrent())
            {
                userIsInMapNow = user.MapPos != null;
            }

            // A user with no map position gets a localized message box, and nothing else changes.
            if (!userIsInMapNow)
            {
                AppViewModel.Dialogs.OpenMessageBox(Localizer.Instance.Localize("controls-messageBox-youCantGoToMapNow"),
                                                         DialogResult.Ok,
                                                         true,
                                                         null);
                return;
            }

            OpenMap(new MapPosStruct(pos, 0), mapMode, switchToMapScene);
        }

        public void OpenMap(MapPosStruct pos,
            GlobalMapContext.GlobalMapStates mapMode = GlobalMapContext.GlobalMapStates.Normal, 
            bool switchToMapScene = true)
        {
            // Requests own locations before the map moves; this does nothing while the model is
            // inactive.
            CallLocationCmd();

            MapSceneContext.GlobalMap.GlobalMapState = mapMode;
            MapSceneContext.GlobalMap.MoveMapToPosition(pos);
            // The sector is disabled and the UI prepared before the optional scene switch; with
            // switchToMapScene false, only the contexts change.
            MainSceneContext.Sector.Disable();
            UiSceneContext.PrepareToMap();

            if (switchToMapScene)
            {
                AppViewModel.SwitchToScene(SceneId.Map);
            }
        }

        /// <summary>
        /// Disables the sector, then re-enables it and switches to the sector scene through
        /// OpenSector.
        /// </summary>
        public void ReloadSector()
        {
            AppViewModel.SceneManager.MainSceneContext.Sector.Disable();
            OpenSector(true);
        }

        public void OpenSector(bool switchToSectorScene = true)
        {
            UiSceneContext.PrepareToSector();

            // Watching of user blocks on the map model stops before the sector is enabled.
            var user = AppModel.Map;
            user.StopWatchUserBlocks();

            AppViewModel.SceneManager.MainSceneContext.Sector.Enable();

            if (!switchToSectorScene)
            {
                return;
            }

            AppViewModel.SwitchToScene(SceneId.Sector);
        }

        /// <summary>
        /// Позиция на глобальной карте в нормальном режиме
        /// </summary>
        public MapPosStruct NormalMapPosition { get { return MapSceneContext.GlobalMap.CurrentNormalPosition.Value; } }

        /// <summary>
        /// Collects the occupied location ids inside the read context and runs the command only
        /// after the context is released.
        /// </summary>
        private void CallLocationCmd()
        {
            if (!AppModel.IsActive)
            {
                return;
            }

            List<long> locations;
            using (UserReadContext user = AppModel.ReadUser())
            {
                locations = user.Units.FindOccupatedLocationIds();
            }

            new GetOwnLocationsCmd(locations).Execute();
        }

        /// <summary>
        /// The old contexts are replaced but not disabled here.
        /// </summary>
        public void Reset()
        {
            MainSceneContext = new MainSceneContext();
            MapSceneContext = new MapSceneContext();
            UiSceneContext = new UISceneContext();
        }
    }
}
