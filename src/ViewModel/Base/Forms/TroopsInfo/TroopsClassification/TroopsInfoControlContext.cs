/*
 * Drives a troops info panel rebuilt from user data. Set stores the filter settings and marks the
 * context dirty, and Refresh, the base class hook, fills the header, the filtered troop list, the
 * total amount and the order index. Subscribe enables the unit and troop change events. When the
 * header needs a location note that is not yet known, it starts a radar locations request, and a
 * successful request marks the context dirty again so a later Refresh can fill the header.
 * _locationsRequestRunning and _locationsLoaded allow one request at a time and at most one
 * success per Set.
 */
using System;
using System.Collections.Generic;
using Assets.Model.Base.Common.Misc;
using Assets.Model.Base.Gameplay;
using Assets.Model.Base.Gameplay.Map;
using Assets.Model.Base.Gameplay.Troops;
using Assets.Model.Base.Gameplay.Units;
using Assets.ViewModel.Base.Common.Contextes.Core;
using Assets.ViewModel.Base.Controls;
using Assets.ViewModel.Base.Forms.SendTroops;
using Assets.ViewModel.Base.Forms.TroopsInfo.TroopsClassification;
using Debug = UnityEngine.Debug;
using Assets.Model.Base.Gameplay.Common;
using Assets.Model.Base.Gameplay.Common.SceneObjectTypes.Info;
using Assets.Model.Base.Network.GameServer;
using Assets.Model.Base;
using Assets.ViewModel.Base.Common.Contextes;
using Assets.ViewModel.Base.Forms.TroopsInfo.TroopItem;


namespace Assets.ViewModel.Base.Forms.TroopsInfo.TroopsClassification
{
    public class TroopsInfoControlContext : RefreshableContext,
                                            ISettableContext<TroopsInfoControlContext.Data>
    {
        public struct Data
        {
            public TroopsFilterHelper.FilterSettings FilterSettings;
            public TroopsFilterHelper.Filter Filter;
            public TroopsUsageType TroopsUsageType;
            public bool IsEmitter;
            public TroopsOrderId OrderId;
        }
        #region ReadData

        public readonly TroopsContext Troops = new TroopsContext();

        public readonly StringProperty Name = new StringProperty();
        public readonly StringProperty MapPos = new StringProperty();
        public readonly BoolProperty IsMineLocation = new BoolProperty();
        public readonly StringProperty OwnerText = new StringProperty();
        public readonly BoolProperty OwnerTextVisibility = new BoolProperty();

        public readonly AvatarExtendedContext AvatarContext = new AvatarExtendedContext();
        public readonly IntProperty LocationAvatarId = new IntProperty();
        public readonly IntProperty TroopsOrderIdIndex = new IntProperty();
        public readonly BoolProperty IsLoading = new BoolProperty();

        #endregion
        /// <summary>
        /// Null until the first Refresh; CheckTroopsExistance reports null in that state.
        /// </summary>
        private Dictionary<int, long> _filteredTroops;
        private TroopsFilterHelper.Filter _filter;
        private long? _targetId;
        private long? _unitId;
        private Unit _unit;
        private TroopsOrderId _orderId;
        private MapObjectTypeId _mapObjectTypeId;
        private bool _isEmitter;
        private TroopsUsageType _troopsUsageType;
        private long? _ownerId;
        private TroopsFilterHelper.FilterSettings _filterSettings;
        public int TotalTroopsAmount { get; private set; }

        /// <summary>
        /// Raised at the end of each Refresh with the user's experience level.
        /// </summary>
        public event Action<int> OnFinishRefresh;
        private bool _isShadow;
        private MapPos _ownerMapPos;
        private bool _locationsRequestRunning;
        private bool _locationsLoaded;

        #region Data part


        /// <summary>
        /// Resets _locationsLoaded so a new target can start its own locations request.
        /// </summary>
        public void Set(Data data)
        {
            _filterSettings = data.FilterSettings;
            _filter = data.Filter;
            _unitId = data.FilterSettings.UnitId;
            _targetId = data.FilterSettings.TargetId;
            _mapObjectTypeId = data.FilterSettings.MapObjTypeId;
            _orderId = data.OrderId;
            _isEmitter = data.IsEmitter;
            _ownerId = data.FilterSettings.OwnerId;
            _troopsUsageType = data.TroopsUsageType;
            Troops.SetFilter(_filter.KindIdfilter, _troopsUsageType);
            _isShadow = _filterSettings.IsShadow;
            _ownerMapPos = _filterSettings.OwnerMapPos.Clone();
            _locationsLoaded = false;

            MarkAsDirty();
        }

        /// <summary>
        /// Replaces only the filter; the target, owner and usage settings from the last Set stay.
        /// </summary>
        public void Set(TroopsFilterHelper.Filter filter)
        {
            _filter = filter;
            Troops.SetFilter(_filter.KindIdfilter, _troopsUsageType);
            MarkAsDirty();
        }

        #endregion

        protected override void Subscribe(UserReadContext user)
        {
            Subscriber.Enable(user.Units.OnUnitAdded);
            Subscriber.Enable(user.Units.OnUnitRemoved);
            Subscriber.Enable(user.Units.OnUnitStateChanged);
            Subscriber.Enable(user.Troops.OnTroopsChanged);
        }

        protected override void Refresh(UserReadContext user)
        {
            // Cleared first; SetHeaderInfo sets it again if a locations request is still running.
            IsLoading.Set(false);

            if (_targetId != null)
            {
                // Emitters, and selectable ally-unit lists, show the owner instead of the target
                // when an owner id is known; an emitter with owner 42 and target 7 uses 42.
                var id = (_isEmitter ||
                          (_troopsUsageType == TroopsUsageType.Selectable &&
                           _filter.CategoryFilter == TroopsFilterCategories.AllyUnit)) &&
                         _ownerId != null
                    ? _ownerId.Value
                    : _targetId.Value;

                var mapObjTypeId = (MapObjectTypeId) (_isEmitter && _ownerId != null ? 0 : (int) _mapObjectTypeId);

                SetHeaderInfo(user, mapObjTypeId, id);
            }

            _filteredTroops = TroopsFilterHelper.GetFilteredTroops(user, _filter.CategoryFilter, _filterSettings);

            TotalTroopsAmount = user.Troops.GetTroopsAmount(_filteredTroops);

            // A missing owner id counts as Foreign; only the current user's own id gives Own.
            var ownerType = TroopsOwnerType.Foreign;
            if (_ownerId.HasValue && _ownerId == AppModel.UserId)
                ownerType = TroopsOwnerType.Own;

            // The last argument is true only when the kind filter is Recon.
            Troops.Set(user, _filteredTroops, _filter.CategoryFilter, ownerType, _filter.KindIdfilter == TroopsKindId.Recon);

            // A unit is looked up only with a unit id; a missing owner or target id is passed as
            // 0.
            _unit = _unitId.HasValue ? user.Units.GetUnit(_unitId.Value, _ownerId ?? default(long), _targetId ?? default(long), _isShadow, _ownerMapPos) : null;

            // The order index comes from the unit when one was found, otherwise from the order id
            // given to Set.
            TroopsOrderIdIndex.Set((int) (_unit != null
                ? UnitHelper.GetUnitOrderIdIndex(_unit)
                : UnitHelper.GetOrderIdIndex(_orderId)));

            if(OnFinishRefresh != null)
                OnFinishRefresh(user.Experience.Level);
        }

        public void UnselectAllTroops()
        {
        }

        public string GetHeaderTitle(bool isEmitter, Unit unit)
        {
            return TroopsLocalizationHelper.GetTroopsInfoTitle(_filter.CategoryFilter, unit, _targetId, isEmitter);
        }

        /// <summary>
        /// Null before the first Refresh, otherwise whether the troops list holds anything.
        /// </summary>
        public bool? CheckTroopsExistance()
        {
            if (_filteredTroops == null)
                return null;

            return !Troops.IsEmpty;
        }

        public void RemoveTroops()
        {
            _filteredTroops.Clear();
        }

        #region Internals

        /// <summary>
        /// The start callback shows loading; success records the load and marks the context dirty
        /// for another Refresh; the finish callback clears the running flag and the loading state.
        /// </summary>
        protected void LoadLocations()
        {
            var locationsAction = new GetRadarLocationsCmd();

            locationsAction
                .IfStarting(cmd =>
                {
                    IsLoading.Set(true);
                    return;
                })
                .IfOk(cmd =>
                {
                    _locationsLoaded = true;
                    MarkAsDirty();
                })
                .IfFinished(cmd =>
                {
                    _locationsRequestRunning = false;
                    IsLoading.Set(false);
                    return;
                });

            // While this flag holds, SetHeaderInfo only shows loading and does not start another
            // request.
            _locationsRequestRunning = true;
            locationsAction.Execute();
        }

        /// <summary>
        /// Raid locations come from user.Raids, negative ids from location notes, and non-negative
        /// ids from user notes. When the needed entry is missing, it returns early and leaves the
        /// name, position and visibility fields as they were. Any other object type reaches the end
        /// with an empty name and no position.
        /// </summary>
        private void SetHeaderInfo(UserReadContext user, MapObjectTypeId objTypeId, long id)
        {
            var nameText = string.Empty;
            var pos = default(MapPos);
            switch (objTypeId)
            {
                case MapObjectTypeId.RaidLocation:
                {
                    var locationInfo = user.Raids[id];

                    if (locationInfo == null)
                    {
                        return;
                    }

                    nameText = locationInfo.Type.Name;
                    pos = locationInfo.MapPos;

                    AvatarContext.Set(locationInfo);
                    break;
                }
                case MapObjectTypeId.UserOrLocation:
                    if (id < 0)
                    {
                        // Location notes are keyed by the negated id, so id -5 reads key 5.
                        var locPosInfo = AppModel.LocationNotes[-id];

                        if (locPosInfo == null)
                        {
                            //Request locations.
                            if (_locationsRequestRunning)
                                IsLoading.Set(true);
                            else if (!_locationsLoaded)
                                LoadLocations();
                            // Returns whether or not a request was started; the header is filled
                            // on a Refresh after the notes arrive.
                            return;
                        }

                        nameText = locPosInfo.Name;
                        pos = locPosInfo.MapPos;

                        AvatarContext.Set(locPosInfo);
                    }
                    else
                    {
                        var playerInfo = AppModel.UserNotes[id];

                        if (playerInfo == null)
                        {
                            return;
                        }

                        // Owner text is set only for players; the other branches keep its earlier
                        // value.
                        OwnerText.Set(TroopsInfoHelper.SetOwnerText(_ownerId));

                        nameText = playerInfo.UserName;
                        pos = playerInfo.MapPos;

                        AvatarContext.Set(playerInfo);
                    }
                    break;
            }

            Name.Set(nameText);
            // A position (12, 40) shows as "x: 12; y: 40".
            MapPos.Set(pos != null ? string.Format("x: {0}; y: {1}", pos.X, pos.Y) : "x: ??; y: ??");
            // Negative ids, which are location notes, and raid locations count as the player's own
            // locations.
            IsMineLocation.Set(id < 0 || objTypeId == MapObjectTypeId.RaidLocation);
            // Owner text is visible only in Info mode, even when this call did not set it.
            OwnerTextVisibility.Set(_troopsUsageType == TroopsUsageType.Info);
        }

        #endregion
    }
}
