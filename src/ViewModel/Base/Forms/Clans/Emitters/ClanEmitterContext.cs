/*
 * Shows one emitter held by the player's alliance: its name, coordinates, distance from the
 * player, antigen against its level limit, and progress toward the next upgrade. Set records the
 * id and requests the alliance's occupied towers. Once that request succeeds, it fills the fields
 * from the user's cached locations. Refresh repeats the same fill from the cache on each alliance
 * change, using the stored id. OnClick opens the detailed emitter form for that id.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Assets.Model.Base;
using Assets.Model.Base.Common.Localization;
using Assets.Model.Base.Gameplay;
using Assets.Model.Base.Gameplay.Common;
using Assets.Model.Base.Gameplay.Locations;
using Assets.Model.Base.Gameplay.Locations.Notes;
using Assets.Model.Base.Gameplay.Static;
using Assets.Model.Base.Gameplay.Static.Data;
using Assets.Model.Base.Gameplay.Units;
using Assets.Model.Base.Gameplay.Users.Data;
using Assets.Model.Base.Network.GameServer;
using Assets.ViewModel.Base.Common.Contextes;
using Assets.ViewModel.Base.Common.Contextes.Core;
using Assets.ViewModel.Base.Controls;
using Assets.ViewModel.Base.Forms.Emitters;

namespace Assets.ViewModel.Base.Forms.Clans.Emitters
{
    public class ClanEmitterContext : RefreshableContext
    {
        #region Fields and Properties

        public readonly CoordinatesContext Coordinates = new CoordinatesContext();

        public readonly StringProperty Antigen = new StringProperty();
        public readonly StringProperty Distance = new StringProperty();
        public readonly StringProperty EmitterName = new StringProperty();
        public readonly StringProperty Improvements = new StringProperty();

        public readonly TowerAvatarContext TowerAvatar = new TowerAvatarContext();

        /// <summary>
        /// The id used by Refresh and OnClick. It stays 0 until Set finds a tower note with the
        /// given id.
        /// </summary>
        private long _emitterId = 0;

        #endregion

        #region Methods

        public void Set(long emitterId)
        {
            // The id is stored only when a matching tower note exists, while the success handler
            // below uses the argument either way.
            LocationNote emitterNote = AppModel.LocationNotes.GetTowerNotes().FirstOrDefault(em => em.Id == emitterId);
            if (emitterNote != null)
            {
                _emitterId = emitterId;
            }

            var ids = new List<long>();
            using(UserReadContext user = AppModel.ReadUserOrUseCurrent())
            {
                // A null id list is treated like an empty one.
                if (user.Alliance.Towers.OccupiedTowerIds != null)
                {
                    ids.AddRange(user.Alliance.Towers.OccupiedTowerIds);
                }
            }
            // With no occupied towers, no request is sent and the fields keep their previous
            // values until a Refresh fills them.
            if (ids.Count > 0)
            {
                new GetOwnLocationsCmd(ids)
                    .IfOk(
                        cmd =>
                        {
                            using (UserReadContext user = AppModel.ReadUserOrUseCurrent())
                            {
                                Location emitter = user.Locations.CachedLocations.FirstOrDefault(location => emitterId == location.Id);
                                if (emitter != null)
                                {
                                    StaticTowerData towerData = StaticData.Current.TowerData;
                                    // The distance is rounded up for display, so 12.3 shows as 13,
                                    // and is wrapped in the literal prefix and suffix given.
                                    double distance = UnitWrapperReadOnly.GetDistance(user.MapPos, emitter.GameData.MapPos);
                                    Distance.Set(Localizer.Instance.Localize("forms-formRadar_itemRenderer_radarItemRendererView_distance", string.Format("{0}{1}[-]", "[82BDF9]", Math.Ceiling(distance))));
                                    Coordinates.Set(emitter.GameData.MapPos);
                                    EmitterName.Set(emitter.GameData.Name);
                                    TowerAvatar.Set(emitterNote);

                                    // Levels start at 1 and UpgradePrice has one entry per
                                    // upgrade. With 4 entries, levels 1 to 4 use entries 0 to 3,
                                    // and level 5 is the maximum.
                                    bool isMaximumLevel = emitter.GameData.TowerData.Level - 1 == towerData.UpgradePrice.Length;
                                    // At the maximum level there is no next price, and the
                                    // progress is shown as full.
                                    Resources upgradePrice = isMaximumLevel 
                                        ? null 
                                        : Resources.Scale(towerData.UpgradePrice[emitter.GameData.TowerData.Level - 1].Clone(), 0.01);
                                    // Progress is the tower's stored money divided by 1% of the
                                    // upgrade price. For example, a price of 2000 scales to 20, so
                                    // 500 stored gives 25, shown as 25/100.
                                    int improvements = isMaximumLevel ? 100 : (int)Math.Round(emitter.GameData.TowerData.Resources.Money / upgradePrice.Money);
                                    // The antigen limit is indexed by Level - 1, like the price
                                    // table.
                                    Antigen.Set(string.Format("{0}[-]/{1}", emitter.GameData.TowerData.Antigen, towerData.AntigenLimitByLevel[emitter.GameData.TowerData.Level - 1]));
                                    Improvements.Set(string.Format("{0}/{1}", improvements, 100));
                                }
                            }
                        })
                    .Execute();
            }
        }

        protected override void Subscribe(UserReadContext user)
        {
            Subscriber.Enable(user.Alliance.OnChanged);
        }

        protected override void Refresh(UserReadContext user)
        {
            // Same computation as Set's success handler, driven by the alliance change event and
            // the stored id.
            LocationNote emitterNote = AppModel.LocationNotes.GetTowerNotes().FirstOrDefault(em => em.Id == _emitterId);
            // If the location is not cached yet, the fields are left as they were.
            Location emitter = user.Locations.CachedLocations.FirstOrDefault(location => _emitterId == location.Id);
            if(emitter != null)
            {
                StaticTowerData towerData = StaticData.Current.TowerData;
                double distance = UnitWrapperReadOnly.GetDistance(user.MapPos, emitter.GameData.MapPos);
                Distance.Set(Localizer.Instance.Localize("forms-formRadar_itemRenderer_radarItemRendererView_distance", string.Format("{0}{1}[-]", "[82BDF9]", Math.Ceiling(distance))));
                Coordinates.Set(emitter.GameData.MapPos);
                EmitterName.Set(emitter.GameData.Name);
                TowerAvatar.Set(emitterNote);

                bool isMaximumLevel = emitter.GameData.TowerData.Level - 1 == towerData.UpgradePrice.Length;
                Resources upgradePrice = isMaximumLevel 
                    ? null 
                    : Resources.Scale(towerData.UpgradePrice[emitter.GameData.TowerData.Level - 1].Clone(), 0.01);
                int improvements = isMaximumLevel ? 100 : (int)Math.Round(emitter.GameData.TowerData.Resources.Money / upgradePrice.Money);
                Antigen.Set(string.Format("{0}[-]/{1}", emitter.GameData.TowerData.Antigen, towerData.AntigenLimitByLevel[emitter.GameData.TowerData.Level - 1]));
                Improvements.Set(string.Format("{0}/{1}", improvements, 100));
            }
        }

        public void OnClick()
        {
            AppViewModel.Forms.Open(FormType.EmitterInfoForm, new EmitterInfoContext.State {LocationId = _emitterId, NeedToGoBack = true});
        }

        #endregion
    }
}
