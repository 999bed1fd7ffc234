/*
 * Lists the emitters and the wonder held by the player's alliance. Each Refresh gathers the
 * occupied tower ids plus the wonder id. The first refresh after each enable sends one request for
 * those locations and fills the lists on success; later refreshes rebuild the lists directly. The
 * wonder appears only in Wonders and is skipped in Emitters. IsLoading is true while the request
 * runs and makes Refresh return early.
 */
using Assets.Model.Base;
using Assets.Model.Base.Common.Events;
using Assets.Model.Base.Gameplay;
using Assets.Model.Base.Gameplay.Locations;
using Assets.Model.Base.Gameplay.Locations.Notes;
using Assets.Model.Base.Gameplay.Static;
using Assets.Model.Base.Gameplay.Units;
using Assets.ViewModel.Base.Common.Contextes;
using Assets.ViewModel.Base.Common.Contextes.Core;
using Assets.ViewModel.Base.Forms.Emitters;
using Assets.ViewModel.Base.Forms.Wonder;
using System.Collections.Generic;
using System.Linq;
using Assets.Model.Base.Network.GameServer;

namespace Assets.ViewModel.Base.Forms.Clans.Emitters
{
    public class ClanEmittersContext : RefreshableContext
    {
        #region Fields and Properties

        public readonly Collection<WonderEmittersListItemContext> Wonders = new Collection<WonderEmittersListItemContext>();
        public readonly Collection<SmallEmittersListItemContext> Emitters = new Collection<SmallEmittersListItemContext>();

        /// <summary>
        /// Set by the command's starting and finished callbacks.
        /// </summary>
        public readonly BoolProperty IsLoading = new BoolProperty();

        /// <summary>
        /// The occupied wonder id, or null when the alliance holds none. It is read again on each
        /// refresh and used by both list builders.
        /// </summary>
        private long? _wonderId;
        /// <summary>
        /// True from each enable until the next request is sent. It chooses between fetching before
        /// filling and filling directly.
        /// </summary>
        private bool _isDirty;

        #endregion

        #region Methods

        protected override void Initialize(UserReadContext user)
        {
            _wonderId = user.Alliance.OccupiedWonderId;
        }

        protected override void Subscribe(UserReadContext user)
        {
            Subscriber.Enable(user.Alliance.OnChanged);
        }

        protected override void OnEnabled()
        {
            // Forces the next refresh to request fresh location data.
            _isDirty = true;
        }

        protected override void Refresh(UserReadContext user)
        {
            // A refresh that arrives during a request is dropped; the success handler fills the
            // lists instead.
            if(IsLoading)
            {
                return;
            }

            var emiitersIds = user.Alliance.Towers.OccupiedTowerIds.ToList();
            _wonderId = user.Alliance.OccupiedWonderId;
            if (_wonderId != null)
            {
                // Added so the wonder's location is fetched with the towers; GetEmmiters leaves it
                // out again.
                emiitersIds.Add(_wonderId.Value);
            }
            if (emiitersIds.Count > 0)
            {
                if (_isDirty)
                {
                    new GetOwnLocationsCmd(emiitersIds)
                        .IfStarting(cmd =>
                        {
                            IsLoading.Set(true);
                        })
                        .IfOk(cmd =>
                        {
                            Emitters.Set(GetEmmiters(emiitersIds));
                            Wonders.Set(GetWonder());
                        })
                        .IfFinished(cmd =>
                        {
                            IsLoading.Set(false);
                        })
                        .Execute();
                    // Cleared as soon as the request is sent, whatever its outcome, so only
                    // OnEnabled starts another fetch.
                    _isDirty = false;
                }
                else
                {
                    Emitters.Set(GetEmmiters(emiitersIds));
                    Wonders.Set(GetWonder());
                }
            }
            else
            {
                // With nothing occupied, both lists are set to null rather than to empty
                // collections.
                Emitters.Set(null);
                Wonders.Set(null);
            }
        }

        private IEnumerable<WonderEmittersListItemContext> GetWonder()
        {
            var wonderCollection = new Collection<WonderEmittersListItemContext>();
            // Returns an empty list when there is no wonder id, and likewise when no note exists
            // for it.
            if (_wonderId == null)
            {
                return wonderCollection;
            }
            LocationNote wonder = AppModel.LocationNotes.GetWonderById(_wonderId.Value);
            if (wonder != null)
            {
                var wonderContext = new WonderEmittersListItemContext();
                wonderContext.Set(wonder);
                wonderCollection.Add(wonderContext);
            }
            return wonderCollection;
        }

        private IEnumerable<SmallEmittersListItemContext> GetEmmiters(IEnumerable<long> emiitersIds)
        {
            var emittersCollection = new Collection<SmallEmittersListItemContext>();
            foreach (long id in emiitersIds)
            {
                // Refresh appended the wonder id, so it is skipped here to keep the wonder out of
                // the emitter list. For example, ids 4 and 9 with wonder 9 yield one emitter, 4.
                if (_wonderId != null && id == _wonderId.Value)
                {
                    continue;
                }
                var emitterContext = new SmallEmittersListItemContext();
                emitterContext.Set(id, true);
                emittersCollection.Add(emitterContext);
            }
            return emittersCollection;
        }

        #endregion
    }
}
