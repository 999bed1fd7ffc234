/*
 * Drives the clickable badge over a sector building: its kind, whether it shows, its icon and fill
 * value, and what a click does. Each refresh through UpdateDetails derives the clicker kind from
 * the building type and stores it in _clickerType. OnClickClicker later dispatches on that stored
 * value, so a click acts on the kind from the last refresh. Resource clicks collect from the
 * building's local storage. Repair and cyborg clicks run commands: success hides the badge, and
 * failure marks the context dirty so another refresh recomputes it.
 */
using System.Linq;

using Assets.Model.Base;
using Assets.Model.Base.Gameplay;
using Assets.Model.Base.Gameplay.Common.SceneObjectTypes;
using Assets.Model.Base.Gameplay.Common.SceneObjectTypes.Info;
using Assets.Model.Base.Gameplay.Common.SceneObjects;
using Assets.Model.Base.Gameplay.Shop.Commands;
using Assets.Model.Base.Gameplay.Users.Notes;
using Assets.ViewModel.Base.Common.Contextes.Core;
using Assets.ViewModel.Base.Forms.BuildingInfo;

using CreateCyborgForUserCmd = Assets.Model.Base.Gameplay.Misc.CreateCyborgForUserCmd;

namespace Assets.ViewModel.Base.Controls.MainScene.Sector.Buildings {
    public class SectorBuildingClickerContext : SectorBuildingUpgradeableContext {
        /// <summary>
        /// The numeric values double as the icon index written to ClickerIconIndex, so their order
        /// matters: ResourceTitanimum is 0, ResourceUranium 1, RepairTurrel 2, RepairRobot 3 and
        /// Cyborg 4. None (-1) is never written as an index.
        /// </summary>
        enum ClickerType
        {
            None = -1,
            ResourceTitanimum,
            ResourceUranium,
            RepairTurrel,
            RepairRobot,
            Cyborg
        }

        #region Fields

        /// <summary>
        /// Written on each visibility refresh and read by OnClickClicker. Before the first refresh
        /// it holds default(ClickerType), which is ResourceTitanimum (0), not None.
        /// </summary>
        ClickerType _clickerType;

        public readonly BoolProperty
            IsBroken = new BoolProperty();

        public readonly StringProperty
            ClickerTextValue = new StringProperty();

        public readonly BoolProperty
            ClickerAnimationTrigger = new BoolProperty();

        public readonly BoolProperty
            ClickerVisibility = new BoolProperty();

        public readonly IntProperty
            ClickerIconIndex = new IntProperty();

        public readonly FloatProperty
            ClickerValue = new FloatProperty();
        #endregion

        #region Ctor

        public SectorBuildingClickerContext()
        {
            
        }
        #endregion

        #region Methods

        /// <summary>
        /// On each normalization tick the building is looked up again. If it has gone, the
        /// normalization updates that the resource case turns on are switched off.
        /// </summary>
        protected override void RefreshOnNormalized(UserReadContext user) {
            var so = user.Sector.GetBuilding(_buildingId);

            if (so == null) {
                Subscriber.DisableOnNormalized();
                return;
            }

            UpdateDetails(user, so);
        }

        protected override void UpdateDetails(UserReadContext user, SceneObject so) {
            base.UpdateDetails(user, so);

            IsBroken.Set(so.BuildingInfo.Broken);
            // Resetting to false here lets a later Set(true) after a click register as a change.
            ClickerAnimationTrigger.Set(false);
            SetClickerVisibility(user, so);
        }

        void SetClickerVisibility(UserReadContext user, SceneObject so)
        {
            #region Default
            // Despite its name, GetClickerIconIndex returns the clicker kind itself.
            _clickerType = GetClickerIconIndex(so);
            if (_clickerType == ClickerType.None)
            {
                ClickerVisibility.Set(false);
                return;
            }
            #endregion

            var visibility = false;
            switch (_clickerType)
            {
                case ClickerType.ResourceTitanimum:
                case ClickerType.ResourceUranium:
                    // With no local storage, or while the building is in progress, the clicker is
                    // hidden. The method returns before the fill value, the subscription and the
                    // icon are touched.
                    if (so.BuildingInfo.LocalStorage == null || so.InProgress)
                    {
                        ClickerVisibility.Set(false);
                        return;
                    }

                    var stored = so.BuildingInfo.LocalStorage.GetAny();
                    // Collection is offered only in the user's own sector, but the fill value
                    // below is still computed for other sectors.
                    var isOwnSector = AppModel.UserId == user.Id;
                    visibility = isOwnSector && ResourcesCapacityHelper.GetCanCollect(user, so);
                    var levelInfo = so.Type.BuildingInfo.GetLevelInfo<BuildingLevelInfo>(so.Level);
                    var storageLimit = levelInfo.LocalStorageLimit.GetAny();
                    // The fill value is the stored amount divided by the current level's
                    // LocalStorageLimit, each taken through GetAny.
                    ClickerValue.Set((float)(stored / storageLimit));
                    // Normalization updates keep the fill value tracking storage growth. They are
                    // enabled even when collection is hidden because the sector is not the user's
                    // own.
                    Subscriber.EnableOnNormalized(user);
                    break;

                case ClickerType.RepairTurrel:
                    
                    // A turret repair is offered in the user's own, a friend's or an ally's
                    // sector, and only if the building can break, is broken and is not under
                    // construction.
                    using (var currentAccount = AppModel.ReadUserOrUseCurrent())
                    {
                        visibility = (IsFriendSector(currentAccount) || IsAllySector(currentAccount) || AppModel.IsMineSector) &&
                            so.Type.BuildingInfo.CanBeBroken && so.BuildingInfo.Broken &&
                            !so.ConstructionInfo.IsInProgress;
                    }
                    break;
                // A robot repair has the same building conditions as a turret repair but is
                // offered only in the user's own sector.
                case ClickerType.RepairRobot:
                    visibility = AppModel.IsMineSector && so.Type.BuildingInfo.CanBeBroken && so.BuildingInfo.Broken &&
                                !so.ConstructionInfo.IsInProgress;
                    break;
                case ClickerType.Cyborg:
                    // The null check comes first, so the later Id reads never run on a null
                    // resident. The clicker shows only for a friend's sector when the user is
                    // under the cyborg limit and has not yet made a cyborg for that resident.
                    visibility = AppModel.ResidentUserContext != null &&
                                 !UserReadContext.Current.CyborgData.CyborgsCreatedForUsersLimitReached() &&
                                 UserReadContext.Current.KnownUsers.IsFriend(AppModel.ResidentUserContext.Id) &&
                                 !UserReadContext.Current.CyborgData.IsCyborgCreatedFor(AppModel.ResidentUserContext.Id);
                    break;
                
                default:
                    break;
            }

            ClickerVisibility.Set(visibility);
            // The icon index is updated only when the clicker is visible, so a hidden clicker
            // keeps its previous index.
            if (!ClickerVisibility)
            {
                return;
            }

            ClickerIconIndex.Set((int) _clickerType);
        }

        /// <summary>
        /// Fixed building types are matched first. Any other building that can break gets
        /// RepairRobot, and everything else gets None. A gun turret maps to RepairTurrel even if it
        /// cannot break, and the visibility check then requires CanBeBroken.
        /// </summary>
        ClickerType GetClickerIconIndex(SceneObject so) {
            if (!so.IsBuilding) return ClickerType.None;

            
            switch (so.TypeId) {
                case BuildingTypeId.BuildingIdUraniumMine:
                    return ClickerType.ResourceUranium;
                case BuildingTypeId.BuildingIdTitaniumShaft:
                    return ClickerType.ResourceTitanimum;
                
                case BuildingTypeId.BuildingIdGunTurrets:
                case BuildingTypeId.BuildingIdMissileTurrets:
                    return ClickerType.RepairTurrel;

				case BuildingTypeId.BuildingIdExtractorRig:
					return ClickerType.RepairRobot;

				case BuildingTypeId.BuildingIdCyborgLaboratory:
					return ClickerType.Cyborg;

                default:
                    if (so.Type.BuildingInfo.CanBeBroken)
                        return ClickerType.RepairRobot;
                    else
                        return ClickerType.None;
            }
        }

        protected override SectorBuildingPos GetOffset(GraphicsTypeInfo info, int level)
        {
            var levelInfo = info.GetLevelInfo(level);
            // Broken buildings use their own offset pair, and a missing offset value falls back to
            // 0.
            return IsBroken
                ? new SectorBuildingPos(levelInfo.BrokenOffsetX ?? 0, levelInfo.BrokenOffsetY ?? 0)
                : new SectorBuildingPos(levelInfo.OffsetX ?? 0, levelInfo.OffsetY ?? 0);
        }

        #endregion

        #region Clicker Methods
        public void OnClickClicker()
        {
            // Visibility is not checked here; the kind from the last refresh decides the action.
            switch (_clickerType)
            {
                case ClickerType.None:
                    break;
                case ClickerType.ResourceTitanimum:
                case ClickerType.ResourceUranium:
                    CollectClickerResources();
                    break;
                case ClickerType.RepairTurrel:
                case ClickerType.RepairRobot:
                    RepairBuilding();
                    break;
                case ClickerType.Cyborg:
                    CreateCyborgForUser();
                    break;
                default:
                    break;
            }
        }

        private void CollectClickerResources()
        {
            using (var user = AppModel.EditUser())
            {
                var building = user.Sector.GetBuilding(_buildingId);

                // When the id is 0 or the building is missing, the click does nothing, and the
                // animation trigger is left as it was.
                if (_buildingId == 0 || building == null)
                {
                    return;
                }

                // Resetting before the final Set(true) gives the view a fresh false-to-true change
                // on every click.
                ClickerAnimationTrigger.Set(false);
                var collected = user.Sector.ClickResourceBuilding(building);
                // A nonzero amount is shown as "+N" and hides the clicker; for example, collecting
                // 42 shows "+42". A null or zero result shows the full-storage alert instead, and
                // the clicker stays visible.
                if (collected != null && (int)collected.GetAny() != 0)
                {
                    ClickerTextValue.Set(string.Format("+{0}", (int)collected.GetAny()));
                    ClickerVisibility.Set(false);
                }
                else
                {
                    ClickerTextValue.SetLocalizedValue("forms-clickers-fullstoragealert");
                }
                ClickerAnimationTrigger.Set(true);
            }
        }

        void RepairBuilding()
        {
            using (var user = AppModel.ReadUser())
            {
                // In a friend's or ally's sector, the repair targets the resident user, using that
                // user's id and the segment stored for them in UserNotes. The friend command
                // reacts only to errors, while the own-sector command below also reacts to
                // cancellation.
                if (IsFriendSector(user) || IsAllySector(user))
                {
                    var friendOrAlly = AppModel.ResidentUserContext;
                    var friendOrAllySegmentId = AppModel.UserNotes[friendOrAlly.Id].SegmentId;
                    
                    new RepairBuildingForFriendCmd(friendOrAlly.Id, friendOrAllySegmentId, _buildingId)
                        .IfError(cmd => MarkAsDirty())
                        .IfOk(cmd => HideClicker()).Execute();
                }
                else
                {
                    var building = user.Sector.GetBuilding(_buildingId);

                    if(building == null)
                        return;

                    new RepairBuildingCmd(building)
                        .IfCancelledOrError(cmd => MarkAsDirty())
                        .IfOk(cmd => HideClicker()).Execute();
                }
            }
        }

        void CreateCyborgForUser()
        {
            using (var user = AppModel.ReadUser())
            {
                // A cyborg is created only in a friend's sector; in any other sector the click
                // does nothing.
                if (IsFriendSector(user))
                {
                    new CreateCyborgForUserCmd(AppModel.ResidentUserContext.Id)
                        .IfError(cmd => MarkAsDirty())
                        .IfOk(cmd => HideClicker())
                        .Execute();
                }
            }
        }

        void HideClicker()
        {
            ClickerVisibility.Set(false);
            ClickerAnimationTrigger.Set(true);
        }

        /// <summary>
        /// Always false in the user's own sector; otherwise it checks the given user's friend list
        /// for the resident user.
        /// </summary>
        public static bool IsFriendSector(UserReadContext user)
        {
            return !AppModel.IsMineSector && user.KnownUsers.IsFriend(AppModel.ResidentUserContext.Id);
        }

        /// <summary>
        /// Also false when the user has no alliance. Otherwise the resident must appear among the
        /// alliance members.
        /// </summary>
        public static bool IsAllySector(UserReadContext user)
        {
            return !AppModel.IsMineSector && (user.Alliance != null &&
                user.Alliance.HasAlliance && (user.Alliance.Membership.Members.FirstOrDefault(
                    member => member.UserId == AppModel.ResidentUserContext.Id) != null));
        }
        #endregion
    }
}
