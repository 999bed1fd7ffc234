/*
 * Binds one sector building to view properties, either from a live building id or from a type id
 * and position for a building not yet placed. Set(long) reads the resident user's sector, then
 * picks the on-sector state and the first hero-plane animation. Set(int, SectorBuildingPos) builds
 * Building from static level-1 graphics instead. Each Refresh reads the building again and
 * rebuilds SectorBuildingInfo only when GetBuildingChanged reports a change, then runs the
 * UpdateDetails hook and computes State. Subclasses extend it through the virtual subscribe,
 * details and change hooks. For the hero building, Subscribe attaches an animation-setting handler
 * that OnDisabled detaches.
 */
using Assets.Model.Base;
using Assets.Model.Base.Gameplay;
using Assets.Model.Base.Gameplay.Common.SceneObjects;
using Assets.Model.Base.Gameplay.Common.SceneObjectTypes;
using Assets.Model.Base.Gameplay.Common.SceneObjectTypes.Info;
using Assets.Model.Base.Gameplay.Static;
using Assets.ViewModel.Base.Common.Contextes;
using Assets.ViewModel.Base.Common.Contextes.Core;

namespace Assets.ViewModel.Base.Controls.MainScene.Sector.Buildings
{
    public class SectorBuildingInfoContext : RefreshableContext, ISettableContext<long>
    {
        /// <summary>
        /// SetOnSectorState writes each value to OnSectorState and also, as its int, to OnSector;
        /// Click ignores taps while the state is None.
        /// </summary>
        public enum BuildingOnSectorState {None, Static, Slot, Placed, New, Changed, Active}
        /// <summary>
        /// Default is the state before the building is read (None); the image keeps its own first
        /// animation then.
        /// </summary>
        public enum BuildingState { None, Normal, Broken, Upgrading, Notifying, Default = None };

        /// <summary>
        /// The skeleton (outline) a building shows on the sector, by the int value of OnSector:
        /// EditMoving is the building taken to be moved in the edit mode.
        /// </summary>
        public static class BuildingSkeletonType
        {
            /// <summary>
            /// Shares the int value of Active, so an OnSector value equal to Active reads as this
            /// skeleton.
            /// </summary>
            public const int EditMoving = (int)BuildingOnSectorState.Active;
        }

        /// <summary>
        /// What the view draws for one building: GetBuildingInfo fills it from a live scene object
        /// and MakeFakeContext from static level-1 data, and null sizes and offsets become 0 in
        /// both.
        /// </summary>
        public class SectorBuildingInfo
        {
            public long BuildingId;
            public int TypeId;
            public int Level;
            public string SpriteName;
            public int OffsetX
            {
                get; set;
            }
            public int OffsetY
            {
                get; set;
            }
            public int Width
            {
                get; set;
            }
            public int Height
            {
                get; set;
            }
            /// <summary>
            /// Holds the same level offsets as OffsetX and OffsetY, built by GetOffset with
            /// mirroring off.
            /// </summary>
            public SectorBuildingPos Offset;
            /// <summary>
            /// Copied from the local animation setting at the end of each Refresh.
            /// </summary>
            public bool AnimationEnabled;
            public BuildingState InitState;
            /// <summary>
            /// For a placed building this is its model X, Y and mirroring; for a new one it is the
            /// position passed to Set(int, SectorBuildingPos).
            /// </summary>
            public SectorBuildingPos TemporaryPosition;
        }

        /// <summary>
        /// Zero means no live building: Subscribe, Refresh and GetBuildingInfo return early, and
        /// Click passes -1 in edit mode.
        /// </summary>
        protected long _buildingId;
        protected int _buildingTypeId;
        /// <summary>
        /// Remembered so that every SetOnSectorState call applies the hide choice to ShowLevelInfo
        /// again.
        /// </summary>
        protected bool _isHideLevelInfo;

        public readonly Property<SectorBuildingInfo> Building = new Property<SectorBuildingInfo>();
        public readonly StringProperty Name = new StringProperty();
        public readonly Property<BuildingState> State = new Property<BuildingState>();
        public Property<BuildingOnSectorState> OnSectorState = new Property<BuildingOnSectorState>();
        public readonly IntProperty OnSector = new IntProperty();
        public readonly BoolProperty IsBuildingEditing = new BoolProperty();
        public readonly BoolProperty FitsPassability = new BoolProperty();

        public readonly BoolProperty ShowLevelInfo = new BoolProperty(true);
        public readonly AnimatorTriggerProperty AnimationTriggerId = new AnimatorTriggerProperty();

        /// <summary>
        /// The state is reset to Placed first, then Static and Slot are applied in that order, so a
        /// building that is both static and a resource building ends as Slot. An id of 0 stops
        /// right after resubscribing, and an id missing from the resident sector disables the
        /// context.
        /// </summary>
        public void Set(long buildingId)
        {
            _buildingId = buildingId;

            SetOnSectorState(BuildingOnSectorState.Placed);

            MarkAsDirtyAndResubscribe();

            if (_buildingId == 0)
            {
                return;
            }

            var user = AppModel.ResidentUserContext;

            SceneObject so = user?.Sector.GetBuilding(_buildingId);

            if (so == null)
            {
                Disable();
                return;
            }

            if (AppViewModel.SceneManager.MainSceneContext.Sector.IsBuildingStatic(_buildingId))
            {
                SetOnSectorState(BuildingOnSectorState.Static);
            }

            if (AppViewModel.SceneManager.MainSceneContext.Sector.IsResourceBuilding(so.TypeId))
            {
                SetOnSectorState(BuildingOnSectorState.Slot);
            }

            // Stored before SetInitialAnimation, which compares it with the hero building type.
            _buildingTypeId = user.Sector.GetBuilding(_buildingId).TypeId;

            SetInitialAnimation(user);
        }

        /// <summary>
        /// Detaches the handler that Subscribe adds for the hero building; the type id must still
        /// match the one used when subscribing, or nothing is removed.
        /// </summary>
        protected override void OnDisabled()
        {
            base.OnDisabled();
            if (_buildingTypeId == BuildingTypeId.BuildingIdHeroBuilding)
            {
                AppViewModel.SceneManager.UiSceneContext.IsAnimationEnabled.OnChange -= AnimationEnabledChanged;
            }
        }

        /// <summary>
        /// Sets trigger 1 for the hero building while the hero is out of the sector, unless the
        /// user is not the resident and the hero is moving to the bunker.
        /// </summary>
        private void SetInitialAnimation(UserReadContext resident)
        {
            if (_buildingTypeId == BuildingTypeId.BuildingIdHeroBuilding && resident.Hero.State == Model.Base.Gameplay.Hero.Data.HeroState.OutOfSector)
            {
                if (resident.IsResident || !resident.IsResident && !resident.Units.IsHeroMovesToBunker())
                {
                    AnimationTriggerId.Set(1);
                }
            }
        }

        /// <summary>
        /// MakeFakeContext leaves BuildingId at its default 0 in the info it creates.
        /// </summary>
        public void Set(int buildingTypeId, SectorBuildingPos position)
        {
            _buildingTypeId = buildingTypeId;
            SetOnSectorState(BuildingOnSectorState.New);
            MakeFakeContext(position);
        }

        /// <summary>
        /// Only a non-resident context subscribes to its building and, for the hero building, to
        /// hero changes; the animation-setting handler is attached for the hero building in both
        /// cases.
        /// </summary>
        protected sealed override void Subscribe(UserReadContext user)
        {
            if (_buildingId == 0)
            {
                return;
            }

            if (!AppModel.ResidentUserContext.IsResident)
            {
                SubscribeBuilding(user);
                if (_buildingTypeId == BuildingTypeId.BuildingIdHeroBuilding)
                {
                    Subscriber.Enable(AppModel.ResidentUserContext.Hero.OnChanged);
                }
            }

            if (_buildingTypeId == BuildingTypeId.BuildingIdHeroBuilding)
            {
                AppViewModel.SceneManager.UiSceneContext.IsAnimationEnabled.OnChange += AnimationEnabledChanged;
            }
        }

        /// <summary>
        /// Runs the first-animation check again against the resident user whenever the UI animation
        /// setting changes.
        /// </summary>
        private void AnimationEnabledChanged()
        {
            UserReadContext resident = AppModel.ResidentUserContext;
            SetInitialAnimation(resident);
        }

        protected virtual void SubscribeSlot(UserReadContext user, int slotId)
        {
            Subscriber.Enable(user.Sector.OnBuildingsAdded, o => _buildingId == o.GraphicsInfo.SlotId);
        }

        /// <summary>
        /// Subscribes only when the building exists: removal events are filtered to this id, and
        /// type changes of its constructable are added.
        /// </summary>
        protected virtual void SubscribeBuilding(UserReadContext user)
        {
            SceneObject so = user.Sector.GetBuilding(_buildingId);
            if (so != null)
            {
                Subscriber.Enable(user.Sector.OnBuildingsRemoved, o => _buildingId == o.Id);
                Subscriber.Enable(so.ConstructionInfo.Constructable.OnTypeChanged);
            }
        }

        /// <summary>
        /// Uses level-1 graphics for sprite, offsets and size; a type id of 0 leaves Building
        /// untouched.
        /// </summary>
        protected virtual void MakeFakeContext(SectorBuildingPos position)
        {
            if (_buildingTypeId == 0)
            {
                return;
            }

            SceneObjectType soType = StaticData.GetObjectType(_buildingTypeId);
            var spriteName = soType.GraphicsInfo.GetLevelInfo(1).FrameName;
            var graphicsLevelInfo = soType.GraphicsInfo.LevelDictionary[1];
            Building.Set(new SectorBuildingInfo()
            {
                SpriteName = spriteName,
                Offset = GetOffset(soType.GraphicsInfo, 1),
                TypeId = _buildingTypeId,
                Level = 1,
                Width = soType.GraphicsInfo.SizeX ?? 0,
                Height = soType.GraphicsInfo.SizeY ?? 0,
                OffsetX = graphicsLevelInfo.OffsetX ?? 0,
                OffsetY = graphicsLevelInfo.OffsetY ?? 0,
                InitState = BuildingState.Normal,
                TemporaryPosition = position,
            });
        }

        /// <summary>
        /// The hero animation runs first with the passed user, and everything after it reads the
        /// resident context. A missing building clears Building and rebuilds subscriptions.
        /// Otherwise info, subclass details and state are updated in that order, and then the
        /// animation flag is written into whatever Building holds.
        /// </summary>
        protected sealed override void Refresh(UserReadContext user)
        {
            if (_buildingId == 0)
            {
                return;
            }

            if (_buildingTypeId == BuildingTypeId.BuildingIdHeroBuilding)
            {
                RefreshHeroPlaneAnimation(user);
            }

            user = AppModel.ResidentUserContext;
            SceneObject so = user.Sector.GetBuilding(_buildingId);
            if (so == null)
            {
                Building.Set(null);
                MarkAsDirtyAndResubscribe();
                return;
            }

            UpdateBuilding(so);
            UpdateDetails(user, so);
            UpdateBuildingState(so);

            // Assigned on the existing object, not through Building.Set.
            if (Building.Value != null)
            {
                Building.Value.AnimationEnabled = AppModel.Settings.AnimationEnabledLocal;
            }
        }

        /// <summary>
        /// Uses the resident context when it is the resident, otherwise the passed user. In sector,
        /// in bunker or dead gives trigger 0. Out of sector gives 2 only if the trigger is not
        /// already 1 and the hero is not moving to or from the bunker, so a 1 set by
        /// SetInitialAnimation is kept.
        /// </summary>
        private void RefreshHeroPlaneAnimation(UserReadContext user)
        {
            if (AppModel.ResidentUserContext.IsResident)
            {
                user = AppModel.ResidentUserContext;
            }

            switch (user.Hero.State)
            {
                case Model.Base.Gameplay.Hero.Data.HeroState.InSector:
                case Model.Base.Gameplay.Hero.Data.HeroState.InBunker:
                case Model.Base.Gameplay.Hero.Data.HeroState.Dead:
                    {
                        AnimationTriggerId.Set(0);
                        break;
                    }

                case Model.Base.Gameplay.Hero.Data.HeroState.OutOfSector:
                    {
                        if (AnimationTriggerId.Value != 1 && !user.Units.IsHeroMovesToBunker() && !user.Units.IsHeroMovesFromBunker())
                        {
                            AnimationTriggerId.Set(2);
                        }
                        break;
                    }

            }
        }

        /// <summary>
        /// Name is set on every call, but Building is replaced only on a reported change, so an
        /// unchanged building keeps its current SectorBuildingInfo object.
        /// </summary>
        protected void UpdateBuilding(SceneObject so)
        {
            Name.Set(so.Type.Name);

            if (GetBuildingChanged(so))
            {
                Building.Set(GetBuildingInfo(so));
            }
        }

        protected void UpdateBuildingState(SceneObject so)
        {
            State.Set(GetBuildingState(so));
        }

        /// <summary>
        /// Broken takes priority over an active construction, which takes priority over Normal. For
        /// the command center, industrial radar and hero building, an ongoing occupation forces
        /// Broken; for example, an upgrading command center during an occupation reports Broken.
        /// </summary>
        protected virtual BuildingState GetBuildingState(SceneObject so)
        {
            BuildingState state;

            if (so.BuildingInfo.Broken)
            {
                state = BuildingState.Broken;
            }
            else if (so.ConstructionInfo.IsInProgress)
            {
                state = BuildingState.Upgrading;
            }
            else
            {
                state = BuildingState.Normal;
            }

            if (so.TypeId == BuildingTypeId.BuildingIdCommandCenter || so.TypeId == BuildingTypeId.BuildingIdIndustrialRadar || so.TypeId == BuildingTypeId.BuildingIdHeroBuilding)
            {
                bool isOccupationGoing = AppViewModel.SceneManager.MainSceneContext.Sector.YourSectorOccupator.OccupationIsGoing;
                if (isOccupationGoing)
                {
                    state = BuildingState.Broken;
                }
            }

            return state;
        }

        protected virtual void ResetDetails()
        {
        }

        protected virtual void UpdateDetails(UserReadContext user, SceneObject so)
        {
        }

        public void HideLevelInfo(bool value)
        {
            _isHideLevelInfo = value;
            ShowLevelInfo.Set(!_isHideLevelInfo);
        }

        /// <summary>
        /// ShowLevelInfo is rewritten from the stored hide flag on every call.
        /// </summary>
        public virtual void SetOnSectorState(BuildingOnSectorState state)
        {
            OnSector.Set((int)state);
            OnSectorState.Set(state);
            ShowLevelInfo.Set(!_isHideLevelInfo);
        }

        /// <summary>
        /// Returns null for id 0. Graphics data comes from the building's current level, and
        /// TemporaryPosition is read from the model, so calling this again resets a moved position.
        /// </summary>
        protected virtual SectorBuildingInfo GetBuildingInfo(SceneObject so)
        {
            if (_buildingId == 0)
            {
                return null;
            }

            string spriteName = GetBuildingSpriteName(so);

            return new SectorBuildingInfo
            {
                BuildingId = so.Id,
                SpriteName = spriteName,
                Offset = GetOffset(so.Type.GraphicsInfo, so.Level),
                TypeId = so.TypeId,
                Level = so.Level,
                Width = so.Type.GraphicsInfo.SizeX ?? 0,
                Height = so.Type.GraphicsInfo.SizeY ?? 0,
                OffsetX = so.Type.GraphicsInfo.GetLevelInfo(so.Level).OffsetX ?? 0,
                OffsetY = so.Type.GraphicsInfo.GetLevelInfo(so.Level).OffsetY ?? 0,
                InitState = GetBuildingState(so),
                TemporaryPosition = new SectorBuildingPos(so.GraphicsInfo.X, so.GraphicsInfo.Y, so.GraphicsInfo.IsMirrored),
            };
        }
        
        /// <summary>
        /// True when no id is set, no info exists yet, or the info belongs to another id; a level
        /// change on the same id is not detected here.
        /// </summary>
        protected virtual bool GetBuildingChanged(SceneObject so)
        {
            if (_buildingId == 0)
            {
                return true;
            }

            return Building.Value == null || !(_buildingId == Building.Value.BuildingId);
        }

        protected virtual string GetBuildingSpriteName(SceneObject so)
        {
            return so.Type.GraphicsInfo.GetLevelInfo(so.Level).FrameName;
        }

        /// <summary>
        /// Missing offsets become 0, and mirroring is always false in the result.
        /// </summary>
        protected virtual SectorBuildingPos GetOffset(Model.Base.Gameplay.Common.SceneObjectTypes.Info.GraphicsTypeInfo info, int level)
        {
            var info1 = info.GetLevelInfo(level);
            return new SectorBuildingPos(info1.OffsetX ?? 0, info1.OffsetY ?? 0, false);
        }

        /// <summary>
        /// In sector edit mode the building is made active, with -1 for a context without a
        /// positive id. Outside edit mode, only a positive id opens the building form, using the
        /// scene object read inside the ReadUser scope.
        /// </summary>
        public void Click()
        {
            if (OnSectorState.Value == BuildingOnSectorState.None)
            {
                return;
            }

            if (AppViewModel.SceneManager.MainSceneContext.Sector.SectorEditing)
            {
                AppViewModel.SceneManager.MainSceneContext.Sector.MakeBuildingActive(_buildingId > 0 ? _buildingId : -1);
            }
            else
            {
                if (_buildingId > 0)
                {
                    SceneObject so;
                    using(var user = AppModel.ReadUser())
                    {
                        so = user.Sector.GetBuilding(_buildingId);
                    }

                    AppViewModel.Forms.OpenBuilding(so);
                }
            }
        }

        public void SetBuildingEditing(bool value)
        {
            IsBuildingEditing.Set(value);

        }

        /// <summary>
        /// Replaces Building with info rebuilt from the model, which brings TemporaryPosition back
        /// to the stored X, Y and mirroring; nothing happens when no info is set or the building is
        /// gone.
        /// </summary>
        public void ResetPosition()
        {
            if (Building?.Value != null)
            {
                using (var user = AppModel.ReadUser())
                {
                    SceneObject so = user.Sector.GetBuilding(Building.Value.BuildingId);
                    if (so != null)
                    {
                        Building.Set(GetBuildingInfo(so));
                    }
                }
            }
        }
    }
}
