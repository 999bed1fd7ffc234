/*
 * Formats a map position as localized X/Y text and lets a click jump to that spot on the global
 * map. Each Set overload turns its input into the nullable _mapPos struct with a zero third
 * component and passes it to SetMapPosition. That method writes the text and enables clicking when
 * a position exists. The parameterless Set shows placeholders and disables clicking. CanGoToMap
 * lets the owner override the click flag after a position has been set.
 */
#region

using Assets.Model.Base;
using Assets.Model.Base.Gameplay.Map;
using Assets.Model.Base.Gameplay.Users.Notes;
using Assets.ViewModel.Base.Common.Contextes;
using Assets.ViewModel.Base.Common.Contextes.Core;
using Assets.ViewModel.Base.Controls.MainScene.Map;
using Assets.ViewModel.Base.Popups;
using Assets.Model.Base.Common.Localization;

#endregion

namespace Assets.ViewModel.Base.Controls
{
    public class CoordinatesContext : SimpleContext
    {
        #region Constants and Fields

        public readonly StringProperty Coordinates = new StringProperty();

        public readonly BoolProperty CanGoToMapOnClick = new BoolProperty();

        private MapPosStruct? _mapPos;

        #endregion

        #region Properties

        public MapPosStruct? MapPos
        {
            get { return _mapPos; }
        }

        #endregion

        #region Public methods

        /// <summary>
        /// A null note leaves the previous position and text untouched. By contrast, a null MapPos
        /// in the next overload resets the text and the click flag.
        /// </summary>
        public void Set(UserNote userNote)
        {
            if (userNote == null)
            {
                return;
            }
            // A note without a position clears _mapPos, so the text falls back to placeholders.
            // The click flag keeps its previous value, but OnCoordsClick still will not navigate
            // without a position.
            _mapPos = userNote.MapPos != null
                ? new MapPosStruct(userNote.MapPos.X, userNote.MapPos.Y, 0)
                : (MapPosStruct?)null;
            SetMapPosition(_mapPos);
        }


        public void Set(MapPos mapPos)
        {
            if (mapPos == null)
            {
                // Only the text and the click flag are reset here. _mapPos keeps its old value,
                // and the false click flag is what blocks navigation.
                Set();
                return;
            }

            _mapPos = new MapPosStruct(mapPos.X, mapPos.Y, 0);
            SetMapPosition(_mapPos);
        }


        public void Set(int x, int y)
        {
            _mapPos = new MapPosStruct(x, y, 0);
            SetMapPosition(_mapPos);
        }


        public void Set()
        {
            SetMapPosition(null);
            CanGoToMap(false);
        }


        /// <summary>
        /// Calling this after a Set overload overrides the true value that SetMapPosition applies
        /// for a known position.
        /// </summary>
        public void CanGoToMap(bool state)
        {
            CanGoToMapOnClick.Set(state);
        }

        #endregion

        #region Private methods

        private void SetMapPosition(MapPosStruct? mapPos)
        {
            // These placeholders are shown when there is no position. For example, position (120,
            // 45) gives the localized X label, 120, a semicolon, the localized Y label and 45.
            string x = "??";
            string y = "??";
            if (mapPos != null)
            {
                x = mapPos.Value.X.ToString();
                y = mapPos.Value.Y.ToString();
                CanGoToMapOnClick.Set(true);
            }

            Coordinates.Set(string.Format("{0} {1}; {2} {3}",
                                          Localizer.Instance.Localize("forms-common-mapPosX"), x,
                                          Localizer.Instance.Localize("forms-common-mapPosY"), y));
        }

        #region Methods onClick

        public void OnCoordsClick()
        {
            // Navigation needs three things: clicking is allowed, the app is active, and a
            // position is stored.
            if (!CanGoToMapOnClick.Value || !AppModel.IsActive || _mapPos == null)
            {
                return;
            }
            AppViewModel.SceneManager.OpenMap(new MapPosStruct(_mapPos.Value.X, _mapPos.Value.Y, 0), GlobalMapContext.GlobalMapStates.Normal, true);
            // After the map is opened, the current form and every popup are closed.
            AppViewModel.Forms.Close();
            AppViewModel.CloseAllPopups();
        }

        #endregion

        #endregion
    }
}
