using Assets.Model.Base;
using Assets.Model.Base.Gameplay;
using Assets.Model.Base.Gameplay.Common.SceneObjectTypes;
using Assets.Model.Base.Gameplay.Locations;
using Assets.Model.Base.Gameplay.Locations.Notes;
using Assets.Model.Base.Gameplay.Static;
using Assets.ViewModel.Base.Common.Contextes.Core;
using Assets.ViewModel.Base.Forms.Emitters;
using System.Collections.Generic;
using System.Linq;
using Assets.ViewModel.Base.Common.Contextes;
using Assets.ViewModel.Base.Controls;

namespace Assets.ViewModel.Base.Forms.Embassy
{
    /// <summary>
    /// Lists emitter towers held by an alliance: the player's own alliance comes from the server
    /// and the location cache, any other from location notes.
    /// </summary>
    public class AllianceEmittersContext : FormContext<AllianceEmittersContext.State>
    {
        public class State
        {
            public long AllianceId;
        }

        private bool _isDirty;
        private long _lastAllianceId;

        public readonly Collection<EmittersListItemContext> Emitters = new Collection<EmittersListItemContext>();
        public readonly BoolProperty IsLoading = new BoolProperty();

        public readonly BoolProperty EnemyNotHasEmitters = new BoolProperty();
        public readonly BoolProperty ShowList = new BoolProperty();
        public readonly BoolProperty ShowNewbieInfo = new BoolProperty();
        public readonly Collection<RelatedObjItemContext> Pirates = new Collection<RelatedObjItemContext>();

        protected override void Initialize(UserReadContext user)
        {
            TitleText.SetLocalizedValue("forms-embassy-emitters-title");
            // These object type ids are looked up once when the form initializes.
            Pirates.Set(new[] {53,54,55,56}.Select(i => StaticData.GetObjectType(i)));
        }

        protected override void Subscribe(UserReadContext user)
        {
            Subscriber.Enable(user.Locations.LocationsChanged);
        }

        /// <summary>
        /// Each time the form is enabled, its own towers are fetched from the server again.
        /// </summary>
        protected override void OnEnabled()
        {
            _isDirty = true;
        }

        protected override void Refresh(UserReadContext user)
        {
            // Skipped while a request is running; the finish handler marks the form dirty so a
            // refresh follows.
            if (IsLoading)
            {
                return;
            }

            if (_lastAllianceId != CurrentState.AllianceId)
            {
                // Switching alliances clears the old rows so they are not shown under the new
                // alliance.
                Emitters.Set(null);
            }
            _lastAllianceId = CurrentState.AllianceId;

            //если мы - спрашиваем своих эмиттеров 
            if (user.Alliance.HasAlliance && CurrentState.AllianceId == user.Alliance.UserAllianceId)
            {
                var allianceTowers = user.Alliance.Towers.OccupiedTowerIds;
                IEnumerable<long> request = allianceTowers;
                // запрашиваем сервак
                if (_isDirty)
                {
                    new GetOwnLocationsCmd(request)
                        .IfStarting(cmd => IsLoading.Set(true))
                        .IfFinished(cmd =>
                        {
                            IsLoading.Set(false);
                            MarkAsDirty();
                        })
                        .Execute();
                    // Cleared right away so refreshes during the request read the cache instead of
                    // sending again.
                    _isDirty = false;
                }
                // кушаем с клиента и выбираем только эмиттеры 
                else
                {
                    var locations = user.Locations.CachedLocations;
                    var own =
                        locations.Where(
                            location => location.GameData.TowerData != null && user.Alliance.Towers.OccupiedTowerIds.Contains(location.Id));
                    var myTowers = own as List<Location> ?? own.ToList();
                    if (AotFixes.AotAny(myTowers))
                    {
                        // Highest level first; equal levels are ordered by ascending id so the
                        // order stays stable between refreshes.
                        myTowers.Sort((location, location1) =>
                        {
                            var levelCompares = location1.GameData.TowerData.Level.CompareTo(location.GameData.TowerData.Level);
                            return levelCompares != 0 ? levelCompares : location.Id.CompareTo(location1.Id);
                        });
                        Emitters.Set(user, myTowers);
                    }
                    ShowList.Set(user.Alliance.Towers != null && AotFixes.AotAny(myTowers));
                    ShowNewbieInfo.Set(!ShowList);
                    EnemyNotHasEmitters.Set(false);
                }
                return;
            }

            // Other alliances never use the server path, so a later switch to the own alliance
            // reads the cache until the form is enabled again.
            _isDirty = false;

            //спрашиваем эмиттеров из базы 
            var notes = AppModel.LocationNotes.Get();
            //если не эмиттеры - скипуем
            var locationNotes = notes as LocationNote[] ?? notes.ToArray();
            // ShowList counts any note the alliance occupies, even without tower info, so the list
            // can show while Emitters stays empty.
            ShowList.Set(locationNotes.Where(location => location.OccupantAllianceId == CurrentState.AllianceId).AotAny());
            EnemyNotHasEmitters.Set(!ShowList);
            ShowNewbieInfo.Set(false);

            var emitters = locationNotes.Where(note => note.TowerInfo != null && note.OccupantAllianceId == CurrentState.AllianceId).ToList();
            // Emitters keeps its last contents when no notes match; only an alliance change clears
            // it.
            if (AotFixes.AotAny(emitters))
            {
                emitters.Sort((location, location1) =>
                {
                    var levelCompares = location1.TowerInfo.Level.CompareTo(location.TowerInfo.Level);
                    return levelCompares != 0 ? levelCompares : location.Id.CompareTo(location1.Id);
                });
                Emitters.Set(emitters);
            }
        }
    }
}
