/*
 * Row for a location, built from a location note given directly or made from a Location, together
 * with the user's progress there. The private Set stores the note's map position, which the
 * go-to-map click needs. It fills the coordinates and the distance from the user only when the
 * note has a position. A unit given through SetUnitToOpen turns on HasUnit and lets the open-unit
 * click show the moving troops form for it.
 */
using System;
using Assets.Model.Base;
using Assets.Model.Base.Common.Localization;
using Assets.Model.Base.Common.Misc;
using Assets.Model.Base.Gameplay;
using Assets.Model.Base.Gameplay.Locations;
using Assets.Model.Base.Gameplay.Locations.Notes;
using Assets.Model.Base.Gameplay.Map;
using Assets.Model.Base.Gameplay.Troops;
using Assets.Model.Base.Gameplay.Units;
using Assets.ViewModel.Base.Common.Contextes;
using Assets.ViewModel.Base.Common.Contextes.Core;
using Assets.ViewModel.Base.Controls;
using Assets.ViewModel.Base.Controls.MainScene.Map;
using Assets.ViewModel.Base.Forms.CommandCenter.MovingUnits;

namespace Assets.ViewModel.Base.Forms.CommandCenter.Locations
{
    /// <summary>
    /// One mine location row: its name, position and icon, its collection progress when the
    /// user holds it, and the unit standing there when there is one.
    /// </summary>
    public class LocationItemContext : SimpleContext
    {
        public readonly LongProperty LocationId = new LongProperty();
        public readonly StringProperty Name = new StringProperty();
        public readonly StringProperty Coords = new StringProperty();
        public readonly StringProperty Range = new StringProperty();
        public readonly LocationAvatarContext LocationIconContext = new LocationAvatarContext();
        public readonly LocationProgressContext Progress = new LocationProgressContext();
        public readonly BoolProperty HasUnit = new BoolProperty();

        /// <summary>
        /// Null when the note had no position, which makes the go-to-map click do nothing.
        /// </summary>
        private MapPos _mapPos;
        private Unit _unit;

        /// <summary>
        /// Leaves everything unset until one of the Set methods is called.
        /// </summary>
        public LocationItemContext()
        {
        }

        public LocationItemContext(LocationNote note)
        {
            Set(note);
            Progress.Set(note);
        }

        public void Set(UserReadContext user, Location location)
        {
            Set(LocationNote.FromLocation(location));
            Progress.Set(user, location);
        }

        public void SetUnitToOpen(Unit unit)
        {
            _unit = unit;
            HasUnit.Set(unit != null);
        }

        public void OnGoToMapClick()
        {
            if (_mapPos == null)
                return;

            // Opens the global map in its normal state at the location, with 0 as the second part
            // of the map position.
            AppViewModel.SceneManager.OpenMap(new MapPosStruct(_mapPos, 0), GlobalMapContext.GlobalMapStates.Normal, true);
        }

        /// <summary>
        /// Opens the troops standing at the location, the same form a moving unit opens.
        /// </summary>
        public void OnOpenUnitClick()
        {
            if (_unit == null || !AppModel.IsActive)
                return;

            AppViewModel.Forms.Open(FormType.MovingTroopsForm, new MovingTroopsContext.State
            {
                OwnerId = _unit.OwnerUserId,
                TargetId = _unit.TargetUserId,
                UnitId = _unit.UnitId,
                OrderId = _unit.TroopsPayload != null ? _unit.TroopsPayload.Order : TroopsOrderId.All,
                MapObjectType = _unit.TargetTypeId,
                IsShadow = _unit.TroopsPayload != null && _unit.TroopsPayload.IsShadow,
                OwnerMapPos = MapPos.Clone(_unit.OwnerMapPos),
            });
        }

        private void Set(LocationNote note)
        {
            _mapPos = note.MapPos;
            LocationId.Set(note.Id);
            Name.Set(note.Name);
            LocationIconContext.Set(note);
            // Without a position only the id, name and icon are set, and Coords and Range are not
            // touched.
            if (note.MapPos == null)
                return;

            Coords.Set(LocationsHelper.GetMapPosString(new MapPosStruct(note.MapPos, 0)));
            using (var user = AppModel.ReadUserOrUseCurrent())
            {
                // Distance from the user's own map position, rounded to two decimals; for example,
                // 12.3456 shows as 12.35.
                Range.Set(Localizer.Instance.Localize("forms-formRadar_itemRenderer_radarItemRendererView_distance",
                    Math.Round(UnitWrapperReadOnly.GetDistance(user.MapPos, note.MapPos), 2)));
            }
        }
    }
}
