/*
 * Backs one row of the emitter list, built either from a LocationNote or from a Location that
 * LocationFinder resolves again on each refresh. When the finder returns a location, the row shows
 * antigen, upgrade progress and unit count. Otherwise it shows only the note's name, level and
 * position, and offers a menu if the user has a map position. Title, image, position and range are
 * computed once after each Set, while the detailed values are recomputed on every refresh.
 * GoToOnMap asks for confirmation before opening the map at the stored position.
 */
using System;
using Assets.Model.Base.Common;
using Assets.Model.Base.Common.Localization;
using Assets.Model.Base.Common.Misc;
using Assets.Model.Base.Gameplay;
using Assets.Model.Base.Gameplay.Common;
using Assets.Model.Base.Gameplay.Locations;
using Assets.Model.Base.Gameplay.Locations.Notes;
using Assets.Model.Base.Gameplay.Map;
using Assets.Model.Base.Gameplay.Static;
using Assets.Model.Base.Gameplay.Units;
using Assets.ViewModel.Base.Common.Contextes;
using Assets.ViewModel.Base.Common.Contextes.Core;
using Assets.ViewModel.Base.Controls.MainScene.Map;
using Assets.ViewModel.Base.Popups;

namespace Assets.ViewModel.Base.Forms.Emitters
{
    public class EmittersListItemContext : RefreshableContext, ISettableContext<LocationNote>, ISettableContext2<Location>
    {
        public readonly StringProperty Title = new StringProperty();
        public readonly IntProperty ImageIndex = new IntProperty();

        public readonly StringProperty MapPos = new StringProperty();
        public readonly StringProperty Range = new StringProperty();
        public readonly StringProperty UpgradesCount = new StringProperty();
        public readonly StringProperty AntigenCount = new StringProperty();
        public readonly BoolProperty ShowHiddenInfo = new BoolProperty();
        public readonly BoolProperty ShowMenu = new BoolProperty();
        public readonly BoolProperty IsMenuOpened = new BoolProperty();
        public readonly LongProperty UnitsCount = new LongProperty();

        private Location _location;

        /// <summary>
        /// True after each Set until the next Refresh has filled in title, image, map position and
        /// range.
        /// </summary>
        private bool _isInit = true;

        private readonly LocationFinder _locationFinder = new LocationFinder();

        /// <summary>
        /// Position shown in the row and used by GoToOnMap. It comes from the note or the location
        /// on the first refresh after Set.
        /// </summary>
        private MapPos _mapPos;
        private LocationNote _note;

        public EmittersListItemContext()
        {

        }

        /// <summary>
        /// The user argument is not read. Only the finder receives the location, and Refresh
        /// resolves it again.
        /// </summary>
        public void Set(UserReadContext user, Location loc)
        {
            _locationFinder.SetObject(loc);

            _isInit = true;
            MarkAsDirty();
        }

        public void Set(LocationNote note)
        {
            _note = note;

            _isInit = true;
            MarkAsDirty();
        }

        protected override void Refresh(UserReadContext user)
        {
            var localizer = Localizer.Instance;
            var levelString = localizer.Localize("forms-techInfo-level");
            // The location is resolved on every refresh, so the detail flag follows the user's
            // current data.
            _location = _locationFinder.GetCorrespondingObject(user);

            ShowHiddenInfo.Set(_location != null);
            // The menu is offered only for rows without full details, and only when the user has a
            // map position.
            ShowMenu.Set(!ShowHiddenInfo && user.MapPos != null);

            if (_isInit)
            {
                // Without a location the row falls back to the note. Here the image index is
                // zero-based: level minus one.
                if (!ShowHiddenInfo)
                {
                    Title.Set(string.Format("{0} ({1})", _note.Name, string.Format(levelString, _note.TowerInfo.Level, StaticData.Current.TowerData.MaximumTowerLevel)));
                    ImageIndex.Set(_note.TowerInfo.Level - 1);
                    _mapPos = _note.MapPos;
                }
                else
                {
                    Title.Set(string.Format("{0} ({1})", _location.GameData.Name, string.Format(levelString, _location.GameData.TowerData.Level, StaticData.Current.TowerData.MaximumTowerLevel)));
                    ImageIndex.Set(_location.GameData.TowerData.Level - 1);
                    _mapPos = _location.GameData.MapPos;
                }

                var str = localizer.Localize("forms-radar-rangeValue");
                MapPos.Set(LocationsHelper.GetMapPosString(_mapPos));
                // Distance from the user's map position, rounded to two decimals before
                // formatting.
                Range.Set(string.Format(str, Math.Round(UnitWrapperReadOnly.GetDistance(user.MapPos, _mapPos), 2)));

                _isInit = false;
            }

            if (ShowHiddenInfo)
            {
                var towerData = _location.GameData.TowerData;
                var staticTowerData = StaticData.Current.TowerData;

                // Same max-level and progress rule as the info tab: at max the row shows 100,
                // otherwise stored money divided by one hundredth of the next price, rounded.
                var isMaxLevel = towerData.Level - 1 == staticTowerData.UpgradePrice.Length;
                var upgradeCost = isMaxLevel ? null : Resources.Scale(staticTowerData.UpgradePrice[towerData.Level - 1].Clone(), 0.01);

                var resourcesLvl = isMaxLevel ? 100 : (int)Math.Round(towerData.Resources.Money / upgradeCost.Money);
                // The current antigen count is wrapped in bracket markup, with the colour code
                // passed as format argument 2.
                AntigenCount.Set(string.Format("[{2}]{0}[-]/{1}", towerData.Antigen, staticTowerData.AntigenLimitByLevel[towerData.Level - 1], "FF3300"));
                UpgradesCount.Set(string.Format("{0}/{1}", resourcesLvl, 100));

                // Adds up the troop counts of every type across all units at the location. Units
                // without a troop payload add nothing.
                long unitsCount = 0;
                foreach (var unit in _location.GameData.WorldData.Units)
                {
                    if (unit.TroopsPayload != null)
                    {
                        foreach (var item in unit.TroopsPayload.Troops.CountByType)
                        {
                            unitsCount += item.Value;
                        }
                    }
                }
                UnitsCount.Set(unitsCount);
            }
        }

        public void OnClick()
        {
        }

        public void GoToOnMap()
        {
            // Only a Yes answer opens the map at _mapPos in normal state and closes the form; any
            // other answer does nothing.
            AppViewModel.Dialogs.OpenMessageBox(
                Localizer.Instance.Localize("controls-emitterListItem-goToMapAlert"),
                DialogResult.Yes | DialogResult.No,
                true,
                result =>
                {
                    if (result != DialogResult.Yes)
                    {
                        return;
                    }
                    AppViewModel.SceneManager.OpenMap(_mapPos, GlobalMapContext.GlobalMapStates.Normal);
                    AppViewModel.Forms.Close();
                }
            );
        }

        public void OnShowMenu()
        {
            IsMenuOpened.Set(!IsMenuOpened);
        }

        public void OnAttack()
        {
        }

        public void OnRecon()
        {
        }
    }
}
