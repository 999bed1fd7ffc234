using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Assets.Model.Base;
using Assets.Model.Base.Common.Logging;
using Assets.Model.Base.Gameplay;
using Assets.Model.Base.Gameplay.Common;
using Assets.Model.Base.Gameplay.Common.SceneObjects;
using Assets.Model.Base.Gameplay.Common.SceneObjectTypes;
using Assets.Model.Base.Gameplay.Map;
using Assets.Model.Base.Gameplay.SectorScene;
using Assets.Model.Base.Gameplay.Shop.Commands;
using Assets.Model.Base.Gameplay.Static;
using Assets.Model.Base.Gameplay.Troops;
using Assets.Model.Base.Gameplay.Units;
using Assets.Model.Base.Gameplay.Users;
using Assets.Model.Base.Gameplay.Users.Data;
using Assets.Model.Base.Gameplay.Users.Notes;
using Assets.Model.Base.Network;
using Assets.Model.Base.Network.GameServer;
using Assets.ViewModel.Base.Common;
using Assets.ViewModel.Base.Common.Contextes;
using Assets.ViewModel.Base.Common.Contextes.Core;
using Assets.ViewModel.Base.Common.Misc;
using Assets.ViewModel.Base.Common.Navigation;
using Assets.ViewModel.Base.Controls.MainScene.Sector.Buildings;
using Assets.ViewModel.Base.Popups;
using Assets.Views.Base;
using Assets.Views.Base.Common.Misc;
using Assets.Views.Base.Controls.MainScene.Sector;
using Assets.Views.Base.Wizard2;
using UnityEngine;
using Object = UnityEngine.Object;
using Random = System.Random;
using Resources = Assets.Model.Base.Gameplay.Common.Resources;

namespace Assets.ViewModel.Base.Controls.MainScene.Sector
{
    public class SectorContext : RefreshableContext
    {
        private static readonly ILog Log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        private long _buildForUserId;

        public readonly SectorBuildingContext CommandCenter = new SectorBuildingContext();
        public readonly SectorBuildingContext Senate = new SectorBuildingContext();
        public readonly SectorBuildingContext Gate = new SectorBuildingContext();
        public readonly SectorBuildingContext Bunker = new SectorBuildingContext();
        public readonly SectorBuildingContext ResearchCenter = new SectorBuildingContext();
        public readonly SectorBuildingContext HeroBuilding = new SectorBuildingContext();
        public readonly SectorBuildingContext CraftBuilding = new SectorBuildingContext();

        private readonly Dictionary<int, SectorBuildingContext> _presetBuildingsTypeIds;
        private List<long> _presetBuildingsSoIds;

        private Vector2? _moveToPosition;
        private long? _moveToBuilding;
        private float? _zoomToBuilding;

        public readonly SectorSoundContext SectorSound = new SectorSoundContext();

        public readonly BoolProperty AnimationEnabled = new BoolProperty();
        public readonly BoolProperty AnimationEnabledInSettings = new BoolProperty();
        public readonly BoolProperty SectorEditing = new BoolProperty();
        public readonly BoolProperty SectorCanBeSaved = new BoolProperty();
        public readonly BoolProperty ActiveBuildingCanBeDeleted = new BoolProperty();
        public readonly BoolProperty ActiveBuildingCanBeFlipped = new BoolProperty();
        public readonly BoolProperty ZoomEnabled = new BoolProperty(true);

        public readonly OccupationContext YourSectorOccupator = new OccupationContext();
        public readonly BoolProperty SectorUnderAttack = new BoolProperty();
        public readonly BoolProperty WizardMode = new BoolProperty();

        public event Action<Vector2?, float?> OnMoveToPosition;
        public event Action<SectorBuildingContext> OnSectorBuildingStarted;
        public event Action<long> OnSectorEditingApplied;
        public event Action SectorEditingStarted;
        public event Action SectorEditingCancelled;
        public event Action SectorEditingApplied;
        public event Action<SectorBuildingContext> NewBuildingAdded;
        public event Action<SectorBuildingContext> BuildingMadeActive;
        public event Action<SectorBuildingContext> BuildingMoved;
        public event Action<SectorBuildingContext> BuildingFlipped;
        public event Action<SectorBuildingContext> BuildingDeleted;

        private Random _random;
        private int _width;
        private int _height;
        private SectorUtilities.PassabilityType[,] _cells;
        private List<SectorBuildingPos> _wallsSlots;
        private List<SectorBuildingPos> _treasureSlots;

        public readonly Collection<SectorBuildingContext> Buildings = new Collection<SectorBuildingContext>();
        
        private SectorBuildingContext _activeBuilding = new SectorBuildingContext();
        private SectorBuildingContext _newBuilding = new SectorBuildingContext();
        private List<SectorBuildingContext> _changedBuildings = new List<SectorBuildingContext>();
        private List<SectorBuildingContext> _deletedBuildings = new List<SectorBuildingContext>();

        private bool _isInstantBuild;

        public readonly Collection<SectorTreasureContext> Treasures = new Collection<SectorTreasureContext>();
        private List<SectorTreasureContext> _treasures = new List<SectorTreasureContext>();
        private List<int> _treasuresIndexes = new List<int>();
        public Vector4 _cellsBBox = new Vector4();

        public class NewBuilding
        {
            public int Id;
            public int X;
            public int Y;
            public bool IsNew;

            public NewBuilding(int id, int x, int y, bool isNew)
            {
                Id = id;
                X = x;
                Y = y;
                IsNew = isNew;
            }
        }

        public SectorContext()
        {
            // These type ids map to fixed buildings that appear once each and have their own
            // contexts.
            _presetBuildingsTypeIds = new Dictionary<int, SectorBuildingContext>
            {
                { 110, CommandCenter },
                { 100, Senate },
                { 202, Gate },
                { 150, Bunker },
                { 127, ResearchCenter },
                { 155, HeroBuilding },
                { 156, CraftBuilding }
            };
        }

        public SectorBuildingContext ActiveBuildingContext
        {
            // An active building with TypeId -1 means none is selected, so the new building is
            // returned instead.
            get { return _activeBuilding != null && _activeBuilding.TypeId != -1 ? _activeBuilding : _newBuilding; }
        }

        public void SetWizardMode(bool mode)
        {
            WizardMode.Set(mode);
        }

        protected override void Initialize(UserReadContext user)
        {
            var requestedUser = user;
            // The requested user is used only for treasure boxes. Buildings are always taken from
            // the resident user.
            user = AppModel.ResidentUserContext;
            _buildForUserId = user.Id;

            AnimationEnabled.Set(GetAnimationState(user));

            SetSectorEditingState(false);

            AppViewModel.Layers.LayerEnableChanged += HideAllPointers;

            LoadPassability("Config/sector_passability");

            var presetBuildings = RefreshPresetBuildings(user);

            // Preset buildings are kept in their own fields and left out of the Buildings
            // collection.
            var buildings = user.Sector.Buildings.ToList().Where(building => presetBuildings.All(pB => pB != building.Id));
            foreach (var building in buildings)
            {
                var sectorBuilding = new SectorBuildingContext();
                sectorBuilding.Set((int)building.Id);
                Buildings.Add(sectorBuilding);
            }

            FillTreasuresList(requestedUser);

            AppViewModel.Support.TryShowReviewAlert(120000);
        }

        protected override void RefreshFake()
        {
            Buildings.Set(null);
        }

        protected override void Refresh(UserReadContext user)
        {
            var residentUser = AppModel.ResidentUserContext;
            // When the resident user changes, the building list is cleared so the next refresh
            // rebuilds it.
            if (_buildForUserId != residentUser.Id)
            {
                Buildings.Clear();

                _buildForUserId = residentUser.Id;
            }

            if (_moveToPosition.HasValue || _zoomToBuilding.HasValue)
            {
                // The pending move is cleared only once a listener has received it. With no
                // subscriber, the move waits for a later refresh.
                var actoin = OnMoveToPosition;
                if (actoin != null)
                {
                    actoin(_moveToPosition, _zoomToBuilding);
                    _moveToPosition = null;
                    _zoomToBuilding = null;
                }
            }

            RefreshPresetBuildings(residentUser);

            // New buildings are added only after every existing entry has its info context,
            // because the matching below reads Context.Value.
            if (Buildings.All(b => b.HasInfoContext))
            {
                GetNewBuildings(residentUser);
            }

            YourSectorOccupator.Set(null);
            // For a non-resident view, the occupier is the owner of the enemy troop unit with the
            // lowest UnitId in this sector. A resident view uses the occupant stored in the user
            // note instead.
            if (!residentUser.IsResident)
            {
                List<Unit> unitsTroopsEnemy = residentUser.Units
                    .GetUnits(UnitFilterTypeId.Troops, UnitFilterStateId.InThisSector, UnitFilterOwnerId.Enemy, TroopsOrderId.All)
                    .Where(unit => unit.StateInTargetSector != null)
                    .OrderBy(unit => unit.UnitId)
                    .ToList();

                if (unitsTroopsEnemy.Count > 0)
                {
                    var firstUnit = unitsTroopsEnemy.First();
                    YourSectorOccupator.Set(new OccupationContext.State(firstUnit.OwnerUserId, residentUser.Id));
                }
            }
            else
            {
                UserNote userNote = AppModel.UserNotes[residentUser.Id];
                if (userNote != null)
                {
                    if (userNote.OccupantUserId != null)
                        YourSectorOccupator.Set(new OccupationContext.State(userNote.OccupantUserId.Value, userNote.Id));
                }
            }

            if (residentUser.Units != null)
            {
                var units2 = residentUser.Units.GetUnits(UnitFilterTypeId.Troops, UnitFilterStateId.Incoming, UnitFilterOwnerId.Enemy, TroopsOrderId.All);
                SectorUnderAttack.Set(units2.AotAny());
            }
            else
            {
                SectorUnderAttack.Set(false);
            }

            Treasures.Clear();
            // Treasures are shown only when IsResident is false.
            if (!residentUser.IsResident)
                Treasures.Set(_treasures);
        }

        private void CheckWizardZoomPossibility()
        {
            if (!WizardManager.IsInitialized)
                return;
            Wizard wizard = SingletonBehavior<WizardManager>.Instance.RunningWizard;
            ZoomEnabled.Set(wizard == null || wizard.RunningStep == null || wizard.RunningStep.PopupState.BlockZoom == false);
        }

        private void GetNewBuildings(UserReadContext readUser)
        {
            List<SceneObject> newSceneObjects = new List<SceneObject>();

            for (int i = 0; i < readUser.Sector.Buildings.Count; i++)
            {
                SceneObject buildingInfo = readUser.Sector.Buildings[i];
                if (_presetBuildingsTypeIds.ContainsKey(buildingInfo.TypeId))
                    continue;

                bool isNew = true;
                for (int j = 0; j < Buildings.Count; j++)
                {
                    SectorBuildingContext building = Buildings[j];
                    if (building.Context.Value.Building.Value.BuildingId == buildingInfo.Id)
                    {
                        isNew = false;
                        break;
                    }
                }
                if (isNew && buildingInfo.Id != -1)
                    newSceneObjects.Add(buildingInfo);
            }

            for (int i = 0; i < newSceneObjects.Count; i++)
            {
                SectorBuildingContext newSectorBuilding = new SectorBuildingContext();
                newSectorBuilding.Set(newSceneObjects[i].Id);
                Buildings.Add(newSectorBuilding);
            }
        }

        protected override void Subscribe(UserReadContext user)
        {
            Subscriber.Enable(user.Sector.OnSectorVisit);
            Subscriber.Enable(user.Sector.OnBuildingsAdded);
            Subscriber.Enable(user.Sector.OnBuildingsRemoved);
            Subscriber.Enable(user.Sector.OnBuildingFinished);
            Subscriber.Enable(user.Sector.OnBuildingStarted);
            Subscriber.Enable(user.Messages.OnMessagesChanged);
            Subscriber.Enable(user.Units.OnUnitAdded);
            Subscriber.Enable(user.Units.OnUnitRemoved);
            Subscriber.Enable(user.Units.OnUnitStateChanged);
        }

        protected override void OnEnabled()
        {
            SetAnimationInSettingsState();
            AppViewModel.SceneManager.UiSceneContext.IsAnimationEnabled.OnChange += SetAnimationInSettingsState;
            CheckWizardZoomPossibility();
            WizardManager.StepsChanged.Subscribe(CheckWizardZoomPossibility);
        }

        protected override void OnDisabled()
        {
            AppViewModel.SceneManager.UiSceneContext.IsAnimationEnabled.OnChange -= SetAnimationInSettingsState;
            WizardManager.StepsChanged.Unsubscribe(CheckWizardZoomPossibility);
        }

        protected bool GetAnimationState(UserReadContext user)
        {
            return AppModel.Settings.AnimationEnabledLocal;
        }

        private void SetAnimationInSettingsState()
        {
            AnimationEnabledInSettings.Set(AppViewModel.SceneManager.UiSceneContext.IsAnimationEnabled);
        }
        
        private List<long> RefreshPresetBuildings(UserReadContext user)
        {
            // Rebuilt on every call, so IsBuildingStatic matches the latest refresh.
            _presetBuildingsSoIds = new List<long>();
            foreach (var kv in _presetBuildingsTypeIds)
            {
                SceneObject sceneObject = user.Sector.GetBuildingByType(kv.Key);
                if (sceneObject == null)
                    continue;

                kv.Value.Set(sceneObject.Id);
                _presetBuildingsSoIds.Add(sceneObject.Id);
            }

            return _presetBuildingsSoIds;
        }

        private void FillTreasuresList(UserReadContext user)
        {
            _treasures.Clear();

            Resources availableTreasureBoxes;
            int availableTreasures = user.Treasure.GetAvailableBoxes(user.Id, out availableTreasureBoxes);
            Resources boxesValues = user.Treasure.GetBoxesValues();

            // Returns with an empty list when there are no slots or no boxes.
            if (_treasureSlots == null ||
                _treasureSlots.Count == 0 ||
                availableTreasures <= 0 ||
                availableTreasureBoxes.GetAny() <= 0)
                return;
            GenerateRandomSlotsIndexes();

            // ti runs through titanite, then uranium, then money boxes, and each box takes the
            // next shuffled slot. The total number of boxes must not exceed _treasureSlots.Count,
            // or _treasuresIndexes[ti] goes out of range.
            var ti = 0;
            for (var t = 0; t < availableTreasureBoxes.Titanite; t++)
            {
                // Each box carries only its own resource, set to the per-box value. For example,
                // titanite uses the fourth Resources argument and leaves the rest at zero.
                SectorTreasureContext treasure = new SectorTreasureContext(new Resources(0, 0, 0, boxesValues.Titanite, 0, 0, 0), 
                    _treasureSlots[_treasuresIndexes[ti]], ti);
                _treasures.Add(treasure);
                ti++;
            }

            for (var u = 0; u < availableTreasureBoxes.Uranium; u++)
            {
                SectorTreasureContext treasure = new SectorTreasureContext(new Resources(0, 0, boxesValues.Uranium, 0, 0, 0, 0), 
                    _treasureSlots[_treasuresIndexes[ti]], ti);
                _treasures.Add(treasure);
                ti++;
            }

            for (var c = 0; c < availableTreasureBoxes.Money; c++)
            {
                SectorTreasureContext treasure = new SectorTreasureContext(new Resources(0, boxesValues.Money, 0, 0, 0, 0, 0)
                    , _treasureSlots[_treasuresIndexes[ti]], ti);
                _treasures.Add(treasure);
                ti++;
            }
        }

        public bool IsBuildingStatic(long soId)
        {
            return _presetBuildingsSoIds != null && _presetBuildingsSoIds.Contains(soId);
        }

        public bool IsResourceBuilding(int typeId)
        {
            if (typeId <= 0) return false;

            switch (typeId)
            {
                case BuildingTypeId.BuildingIdUraniumMine:
                case BuildingTypeId.BuildingIdTitaniumShaft:
                case BuildingTypeId.BuildingIdUraniumOre:
                case BuildingTypeId.BuildingIdTitaniumOre:
                case BuildingTypeId.BuildingIdSilverMine:
                    return true;
                default: return false;
            }
        }

        private SectorBuildingContext GetTargetBuilding(long soId)
        {
            // SingleOrDefault throws if two contexts share the same building id.
            SectorBuildingContext targetBuilding = Buildings
                .Union(_presetBuildingsTypeIds.Values)
                .SingleOrDefault(b => b.Context.Value != null && b.Context.Value.Building.Value != null && b.Context.Value.Building.Value.BuildingId == soId);
            return targetBuilding;
        }

        private void HideAllPointers(LayerId layerId, bool isActive)
        {
            // Only reacts when the sector layer is being hidden.
            if (layerId != LayerId.Ground || isActive) return;

            _moveToBuilding = null;
            _moveToPosition = null;
            OnSectorMoveStarted();
        }

        private SectorBuildingPos ChooseInitialPlace(int typeId)
        {
            SectorBuildingContext building = new SectorBuildingContext();
            building.Set(typeId, new SectorBuildingPos(0, 0));
            int width = building.Context.Value.Building.Value.Width;
            int height = building.Context.Value.Building.Value.Height;

            List<SectorBuildingContext> buildings = new List<SectorBuildingContext>();

            using (var readUser = AppModel.ReadUser())
            {
                List<SceneObject> sceneObjects = readUser.Sector.Buildings.ToList();

                foreach (SceneObject building2 in sceneObjects)
                {
                    SectorBuildingContext buildingContext = new SectorBuildingContext();
                    buildingContext.Set(building2.TypeId, new SectorBuildingPos(building2.GraphicsInfo.X, building2.GraphicsInfo.Y, building2.GraphicsInfo.IsMirrored));
                    buildings.Add(buildingContext);
                }
            }

            SectorUtilities.PassabilityType type = SectorUtilities.GetNeededCellPassabilityType(typeId);
            SectorBuildingPos slot = SectorUtilities.FindFreePosition(type, width, height, _cells, buildings, 0, 0, false, 0);

            // (0,0) means no free spot was found. This test also skips the camera move for any
            // slot on row 0 or column 0.
            if (slot.X != 0 && slot.Y != 0)
            {
                // Grid coordinates are shifted so the grid centre becomes the origin before they
                // are turned into view space. For example, on a 100x100 grid, cell (60,40) becomes
                // (10,-10).
                int x = slot.X - (_cells.GetLength(0) >> 1);
                int y = slot.Y - (_cells.GetLength(1) >> 1);
                Vector2 targetPosition = SectorUtilities.ToViewSpace(x, y);
                MoveToPosition(targetPosition, null);
            }

            return slot;
        }

        private SectorBuildingPos ChooseInitialSlot(int typeId)
        {
            using (var readUser = AppModel.ReadUser())
            {
                // Ore tiles already being built on are left out, so a second mine is not offered
                // the same ore.
                List<long> ids = readUser.Sector.GetBuildingInConstructionProgress().ToList().Select(b => b.Id).ToList();
                switch (typeId)
                {
                    case BuildingTypeId.BuildingIdUraniumMine:
                        {
                            var uraniumMines = readUser.Sector.GetBuildings(BuildingTypeId.BuildingIdUraniumMine, 1).ToList();
                            // Keeps only raw ore tiles (198) that are not under construction and
                            // have no uranium mine (102) at the same X,Y. The first such tile
                            // becomes the slot, or (0,0) if there is none.
                            var rawUranium = readUser.Sector.GetBuildings(BuildingTypeId.BuildingIdUraniumOre, 1).ToList()
                                .Where(ore => ids.Contains(ore.Id) == false && uraniumMines.Any(mine => mine.GraphicsInfo.X == ore.GraphicsInfo.X && mine.GraphicsInfo.Y == ore.GraphicsInfo.Y) == false);
                            var findOre = rawUranium.FirstOrDefault();
                            return findOre != null ? new SectorBuildingPos(findOre.GraphicsInfo.X, findOre.GraphicsInfo.Y, findOre.GraphicsInfo.IsMirrored) : new SectorBuildingPos(0, 0);
                        }
                    case BuildingTypeId.BuildingIdTitaniumShaft:
                        {
                            var titaniteMines = readUser.Sector.GetBuildings(BuildingTypeId.BuildingIdTitaniumShaft, 1).ToList();
                            // Same as above for titanite: raw ore 199 with no titanite mine 104 at
                            // the same X,Y.
                            var rawTitanite = readUser.Sector.GetBuildings(BuildingTypeId.BuildingIdTitaniumOre, 1).ToList()
                                .Where(ore => ids.Contains(ore.Id) == false && titaniteMines.Any(mine => mine.GraphicsInfo.X == ore.GraphicsInfo.X && mine.GraphicsInfo.Y == ore.GraphicsInfo.Y) == false);
                            var findOre = rawTitanite.FirstOrDefault();
                            return findOre != null ? new SectorBuildingPos(findOre.GraphicsInfo.X, findOre.GraphicsInfo.Y, findOre.GraphicsInfo.IsMirrored) : new SectorBuildingPos(0, 0);
                        }
                }
            }
            return new SectorBuildingPos(0, 0, false);
        }

        public SectorBuildingPos ChooseCloseWallSlot(int x, int y)
        {
            using (var readUser = AppModel.ReadUser())
            {
                List<SceneObject> walls = readUser.Sector.Buildings
                    .Where(b => BuildingTypeId.BuildingIdsWalls.Contains(b.TypeId)).ToList();
                // The wall being moved does not hold its own slot, so it can be put back there.
                walls.RemoveAll(b => _activeBuilding != null && _activeBuilding.TypeId != -1 && _activeBuilding.Context.Value.Building.Value.BuildingId == b.Id);

                var freeSlots = new List<SectorBuildingPos>();

                {
                    foreach (SectorBuildingPos slot in _wallsSlots)
                    {
                        if (walls.All(b => b.GraphicsInfo.X != slot.X || b.GraphicsInfo.Y != slot.Y))
                        {
                            freeSlots.Add(slot);
                        }
                    }
                }

                var choosenSlot = new SectorBuildingPos(x, y);
                // Only free slots closer than 10 cells are used. If none is that close, the raw
                // (x, y) is returned.
                double minimalDistance = 10;

                foreach (SectorBuildingPos slot in freeSlots)
                {
                    int dx = x - slot.X;
                    int dy = y - slot.Y;

                    double distance = Math.Sqrt((double)(dx * dx + dy * dy));
                    if (distance < minimalDistance)
                    {
                        minimalDistance = distance;
                        choosenSlot = slot;
                    }
                }

                return choosenSlot;
            }
        }

        public SectorBuildingPos ChooseCloseSlot(SectorUtilities.PassabilityType type, int x, int y, bool fliped = false, bool checkBuildingCollision = false)
        {
            int width = 1;
            int height = 1;
            SectorBuildingContext building = null;
            // The active building takes priority over the new one for the footprint size. With
            // neither, a 1x1 footprint is used.
            if (_activeBuilding != null && _activeBuilding.TypeId != -1)
            {
                building = _activeBuilding;
                width = _activeBuilding.Context.Value.Building.Value.Width;
                height = _activeBuilding.Context.Value.Building.Value.Height;
            }
            else if (_newBuilding != null && _newBuilding.TypeId != -1)
            {
                building = _newBuilding;
                width = _newBuilding.Context.Value.Building.Value.Width;
                height = _newBuilding.Context.Value.Building.Value.Height;
            }

            List<SectorBuildingContext> buildings = new List<SectorBuildingContext>();
            using (var readUser = AppModel.ReadUser())
            {
                if (checkBuildingCollision)
                {
                    var allBuildings = readUser.Sector.Buildings.ToList();
                    foreach (SceneObject active in allBuildings)
                    {
                        if (building != null && building.Context.Value.Building.Value.BuildingId == active.Id)
                            continue;
                        // FindLast takes the most recent edit, so unsaved moves are used instead
                        // of server positions.
                        SectorBuildingContext changedBuilding = _changedBuildings.FindLast(b => b.Context.Value.Building.Value.BuildingId == active.Id);
                        SectorBuildingContext buildingContext = new SectorBuildingContext();
                        if (changedBuilding != null)
                        {
                            var buildingInfo = changedBuilding.Context.Value.Building.Value;
                            buildingContext.Set(active.TypeId, new SectorBuildingPos(
                               buildingInfo.TemporaryPosition.X,
                               buildingInfo.TemporaryPosition.Y,
                               buildingInfo.TemporaryPosition.Flipped)
                            );
                        }
                        else
                        {
                            buildingContext.Set(active.TypeId, new SectorBuildingPos(
                                active.GraphicsInfo.X,
                                active.GraphicsInfo.Y,
                                active.GraphicsInfo.IsMirrored)
                            );
                        }
                        buildings.Add(buildingContext);
                    }
                }
            }
            // The final argument 10 is passed as a search limit, unlike the 0 used for the initial
            // placement.
            return SectorUtilities.FindFreePosition(type, width, height, _cells, buildings, x, y, fliped, 10);
        }

        private SectorBuildingPos ChooseInitialWallSlot()
        {
            using (var readUser = AppModel.ReadUser())
            {
                List<SceneObject> walls =
                    readUser.Sector.GetBuildingsByType(BuildingTypeId.BuildingIdWallLevel1)
                        .ToList();

                foreach (SectorBuildingPos slot in _wallsSlots)
                {
                    if (walls.All(b => b.GraphicsInfo.X != slot.X || b.GraphicsInfo.Y != slot.Y))
                    {
                        return slot;
                    }
                }
            }
            return new SectorBuildingPos(); ;                
        }

        private void CheckIfNewEnumerousBuildingNeeded(int typeId)
        {
            var type = StaticData.Current.SceneObjectTypes.FirstOrDefault(t => t.Id == typeId);
            if (type == null)
                return;

            using (var user = AppModel.ReadUser())
            {
                // True while the player owns fewer buildings of this type than the limit allows.
                var dontHaveAnotherLimit = type.SaleableInfo.Limit > user.Sector.GetBuildings(type.Id).Count();

                // Type ids from 280 up, and the listed defence ids, get a new placement started
                // automatically while under their limit.
                bool isDefenceBuilding = typeId >= 280;
                bool isDefenceBuildingPvP = BuildingTypeId.BuildingIdsDefence.Contains(typeId);

                if (isDefenceBuilding || isDefenceBuildingPvP)
                {
                    if (dontHaveAnotherLimit)
                    {
                        CreateNewBuilding(type.Id);
                    }
                }
            }
        }

        private void OnBuyWorkerPopupClosed(SceneObject constructingObject)
        {
            ApplySectorEditing();
        }

        private void GenerateRandomSlotsIndexes()
        {
            var dt = (AppModel.ServerTime.UtcNow - new DateTime()).TotalSeconds;
            // Seconds since DateTime.MinValue divided by 86400 gives a whole-day count, so the
            // seed changes once per server-time day. Adding the user id gives each player a
            // different layout that stays the same for that whole day.
            var seed = (int)(dt / (60 * 60 * 24)); // смена каждый день
            // The sum is cast to int, so a large user id can wrap around. The layout is still the
            // same on every call within a day.
            _random = new Random((int)(seed + AppModel.UserId));
            _treasuresIndexes.Clear();

            for (int i = 0; i < _treasureSlots.Count; i++)
            {
                _treasuresIndexes.Add(i);
            }

            // This swaps each position with a random index anywhere in the list, not a
            // Fisher-Yates shuffle, so some orders come up more often than others. The result
            // still holds every slot index exactly once.
            for (int i = 0; i < _treasureSlots.Count; i++)
            {
                int tmp = _treasuresIndexes[i];
                int rndIndex = _random.Next(_treasureSlots.Count);
                _treasuresIndexes[i] = _treasuresIndexes[rndIndex];
                _treasuresIndexes[rndIndex] = tmp;
            }
        }

        private bool CheckIfAllBuildingsArePlacedProperly()
        {
            // Builds a new list, so adding the active and new buildings below does not change
            // _changedBuildings.
            var buildingsToCheck =
                _changedBuildings != null
                    ? new List<SectorBuildingContext>(_changedBuildings.Except(_deletedBuildings ?? new List<SectorBuildingContext>()))
                    : new List<SectorBuildingContext>();

            if (_activeBuilding != null && _activeBuilding.TypeId > -1)
            {
                buildingsToCheck.Add(_activeBuilding);
            }
            if (_newBuilding != null && _newBuilding.TypeId > -1)
            {
                buildingsToCheck.Add(_newBuilding);
            }

            return buildingsToCheck.All(CheckIfBuildingPlacedProperly);
        }
 
        private bool CheckIfBuildingPlacedProperly(SectorBuildingContext sc)
        {
            SectorBuildingInfoContext.SectorBuildingInfo bInfo = sc.Context.Value.Building.Value;
            if (IsResourceBuilding(sc.TypeId))
            {
                // A resource building has to sit exactly on one other building with the same
                // temporary position, and that building must be raw ore (198 or 199). Passability
                // and collision checks are skipped for it.
                List<SectorBuildingContext> intersects =
                    Buildings.Where(b => b != sc && b.Context.Value.Building.Value.TemporaryPosition.Equals(sc.Context.Value.Building.Value.TemporaryPosition)).ToList();
                return intersects.Count == 1 && (intersects[0].TypeId == BuildingTypeId.BuildingIdUraniumOre || intersects[0].TypeId == BuildingTypeId.BuildingIdTitaniumOre);
            }
            
            // Checks the footprint against the passability grid first, before any
            // building-on-building collision.
            if (SectorUtilities.CheckPassabilityFit(bInfo.TemporaryPosition, bInfo.Width, bInfo.Height, bInfo.TypeId, _cells) == false)
            {
                return false;
            }

            // Buildings being deleted in this session no longer block placement.
            foreach (SectorBuildingContext b in Buildings.Except(_deletedBuildings ?? new List<SectorBuildingContext>()))
            {
                if (sc == b) continue;

                SectorBuildingInfoContext.SectorBuildingInfo curInfo = b.Context.Value.Building.Value;
                if (SectorUtilities.Collides(bInfo.TemporaryPosition, bInfo.Width, bInfo.Height, curInfo.TemporaryPosition, curInfo.Width, curInfo.Height))
                {
                    return false;
                }
            }

            // Preset buildings are not in Buildings, so they are checked for collisions on their
            // own here.
            foreach (SectorBuildingContext b in _presetBuildingsTypeIds.Values)
            {
                if (sc == b) continue;

                if (b.Context.Value == null)
                {
                    Log.Error("Building context was not set");
                    continue;
                }

                SectorBuildingInfoContext.SectorBuildingInfo curInfo = b.Context.Value.Building.Value;
                if (SectorUtilities.Collides(bInfo.TemporaryPosition, bInfo.Width, bInfo.Height, curInfo.TemporaryPosition, curInfo.Width, curInfo.Height))
                {
                    return false;
                }
            }

            return true;
        }

        public void SetFocusOnPosition(SectorBuildingPos place)
        {
            Vector3 vecPos = SectorUtilities.CalculatePosition(place.X, place.Y, 0, 0, false);
            MoveToPosition(vecPos, null);
        }

        public void MoveToPosition(Vector2? position, float? zoom)
        {
            _moveToBuilding = null;
            _zoomToBuilding = zoom;
            _moveToPosition = position;
            MarkAsDirty();
        }

        public void MoveToBuilding(long soId)
        {
            var targetBuilding = GetTargetBuilding(soId);
            if (targetBuilding == null)
                return;

            _moveToBuilding = soId;
            _moveToPosition = new Vector2(targetBuilding.Context.Value.Building.Value.TemporaryPosition.X, targetBuilding.Context.Value.Building.Value.TemporaryPosition.Y);
            MarkAsDirty();
        }

        private void LoadPassability(string fileName)
        {
            TextAsset textAsset = null;

            try
            {
                Object originalAsset = UnityEngine.Resources.Load(fileName);
                if (originalAsset)
                {
                    textAsset = originalAsset as TextAsset;
                }
            }
            catch (Exception e)
            {
                Debug.Log(String.Format("Error reading from {0}. Message = {1}", fileName, e.Message));
            }

            // If the asset is missing or fails to load, nothing is parsed, and _cells, _wallsSlots
            // and _treasureSlots stay null.
            if (textAsset != null)
            {
                // ReSharper disable once PossibleNullReferenceException
                string[] rows = textAsset.text.Split(new[] { '\n' });

                // File layout: first the treasure slot count T, then T lines of "x y flipped".
                // Next the wall slot count W, then W lines of the same form. Then a "width height"
                // line, then height rows of width passability integers each.
                int ti = Int32.Parse(rows[0]);
                // The wall count sits right after the T treasure lines. For example, with T=3 it
                // is read from rows[4].
                int wi = Int32.Parse(rows[ti + 1]);

                _treasureSlots = new List<SectorBuildingPos>();
                for (int i = 0; i < ti; i++)
                {
                    var values = rows[i + 1].Split(new[] { ' ' });
                    _treasureSlots.Add(new SectorBuildingPos(Int32.Parse(values[0]), Int32.Parse(values[1]), Boolean.Parse(values[2])));
                }

                _wallsSlots = new List<SectorBuildingPos>();
                for (int i = ti + 1; i < wi + ti + 1; i++)
                {
                    var values = rows[i + 1].Split(new[] { ' ' });
                    _wallsSlots.Add(new SectorBuildingPos(Int32.Parse(values[0]), Int32.Parse(values[1]), Boolean.Parse(values[2])));
                }

                // The size line follows the wall block. For example, T=3 and W=2 put it at
                // rows[7], and grid rows start at rows[8].
                var size = rows[ti + wi + 2].Split(new[] { ' ' });

                _width = Int32.Parse(size[0]);
                _height = Int32.Parse(size[1]);

                _cells = new SectorUtilities.PassabilityType[_width, _height];
                for (int i = 0; i < _height; i++)
                {
                    var rowCells = rows[i + ti + wi + 3].Split(new[] { ' ' });
                    for (int j = 0; j < _width; j++)
                    {
                        // Cells are stored as [x, y]: j runs along the width, i down the rows.
                        _cells[j, i] = (SectorUtilities.PassabilityType)Int32.Parse(rowCells[j]);
                    }
                }

                // Bounding box of the NormalBuildings cells, stored as (minX, minY, maxX, maxY).
                // If no cell has that type, min stays above max (width/height against 0).
                int minx = _width;
                int maxx = 0;
                int miny = _height;
                int maxy = 0;

                for (int i = 0; i < _height; i++)
                {
                    for (int j = 0; j < _width; j++)
                    {
                        if (_cells[j, i] == SectorUtilities.PassabilityType.NormalBuildings)
                        {
                            if (minx > j) minx = j;
                            if (maxx < j) maxx = j;
                            if (miny > i) miny = i;
                            if (maxy < i) maxy = i;
                        }
                    }
                }
                _cellsBBox = new Vector4(minx, miny, maxx, maxy);
            }
        }

        public void CreateNewBuilding(int typeId, bool isInstantBuild = false)
        {
            if (AppViewModel.SceneManager.UiSceneContext.SectorActive.Value == false)
                AppViewModel.SceneManager.OpenSector(true);

            SectorUtilities.ResetDebugPassabilityTexture(_cells);

            _newBuilding = new SectorBuildingContext();
            _changedBuildings = new List<SectorBuildingContext>();
            _deletedBuildings = new List<SectorBuildingContext>();
            _isInstantBuild = isInstantBuild;

            if (BuildingTypeId.BuildingIdsWalls.Contains(typeId))
            {
                SectorBuildingPos place = ChooseInitialWallSlot();
                // A default position means every wall slot is already taken, so no new wall is
                // started.
                if (place.Equals(new SectorBuildingPos(0, 0, false)))
                    return;

                _newBuilding.Set(typeId, place);
                SetFocusOnPosition(place);
            }
            else
            {
                SectorBuildingPos place = IsResourceBuilding(typeId)
                    ? ChooseInitialSlot(typeId)
                    : ChooseInitialPlace(typeId);
                // A (0,0) position means no place was found, so building creation stops before any
                // editing state is entered.
                if (place.Equals(new SectorBuildingPos(0, 0)))
                    return;

                _newBuilding.Set(typeId, place);
                SetFocusOnPosition(place);
            }

            SetSectorEditingState(true);

            if (OnSectorBuildingStarted != null) OnSectorBuildingStarted(_newBuilding);

            foreach (SectorBuildingContext sceneObjectContext in Buildings)
            {
                if (sceneObjectContext.HasInfoContext)
                {
                    sceneObjectContext.Context.Value.SetBuildingEditing(true);
                    sceneObjectContext.Context.Value.SetOnSectorState(SectorBuildingInfoContext.BuildingOnSectorState.Placed);
                }
            }

            if (SectorEditingStarted != null) SectorEditingStarted();
            if (NewBuildingAdded != null) NewBuildingAdded(_newBuilding);

            MakeBuildingActive(-1);
        }

        public void EnterSectorEditing(long soId)
        {
            SectorUtilities.ResetDebugPassabilityTexture(_cells);

            _changedBuildings = new List<SectorBuildingContext>();
            _deletedBuildings = new List<SectorBuildingContext>();

            SetSectorEditingState(true);

            if (SectorEditingStarted != null) SectorEditingStarted();

            if (MakeBuildingActive(soId) == false)
            {
                SetSectorEditingState(false);
                if (SectorEditingCancelled != null) SectorEditingCancelled();
            }
        }

        public bool MakeBuildingActive(long soId)
        {
            // Resource buildings are never made active, so they cannot be moved, flipped or
            // deleted here.
            SectorBuildingContext foundBuilding = Buildings.FirstOrDefault(b => b.Context.Value.Building.Value.BuildingId == soId && !IsResourceBuilding(b.TypeId));

            // While a new building is being placed, only soId -1 (the new building itself) can be
            // activated; any other building is refused.
            if (_newBuilding != null && _newBuilding.Context.Value != null && soId != -1)
                return false;

            if (foundBuilding != null)
            {
                // The building being left is recorded as changed, so its temporary position gets
                // saved on apply.
                if (_activeBuilding != null && _activeBuilding.TypeId > -1)
                {
                    if (!_changedBuildings.Contains(_activeBuilding))
                        _changedBuildings.Add(_activeBuilding);

                    _activeBuilding.Context.Value.SetOnSectorState(SectorBuildingInfoContext.BuildingOnSectorState.Changed);
                    _activeBuilding = null;
                    _isInstantBuild = false;
                }
                if (_newBuilding != null && _newBuilding.Context.Value != null && _newBuilding.TypeId > -1)
                {
                    _newBuilding.Context.Value.SetOnSectorState(SectorBuildingInfoContext.BuildingOnSectorState.New);
                }

                _activeBuilding = foundBuilding;
                _activeBuilding.Context.Value.SetOnSectorState(SectorBuildingInfoContext.BuildingOnSectorState.Active);
                _activeBuilding.Context.Value.FitsPassability.Set(CheckIfBuildingPlacedProperly(_activeBuilding));
                ActiveBuildingCanBeDeleted.Set(SectorUtilities.BuildingHasDeletableType(_activeBuilding.TypeId));
                SectorCanBeSaved.Set(CheckIfAllBuildingsArePlacedProperly());
                ActiveBuildingCanBeFlipped.Set(true);

                if (BuildingMadeActive != null)
                    BuildingMadeActive(_activeBuilding);

                return true;
            }

            // Falls back to the new building when no existing one matched, for example when soId
            // is -1 as sent by CreateNewBuilding.
            if (_newBuilding != null && _newBuilding.TypeId > -1)
            {
                if (_activeBuilding != null && _activeBuilding.TypeId > -1)
                {
                    if (!_changedBuildings.Contains(_activeBuilding))
                        _changedBuildings.Add(_activeBuilding);

                    _activeBuilding.Context.Value.SetOnSectorState(SectorBuildingInfoContext.BuildingOnSectorState.Changed);
                    _activeBuilding = null;
                }
                _newBuilding.Context.Value.SetOnSectorState(SectorBuildingInfoContext.BuildingOnSectorState.Active);
                _newBuilding.Context.Value.FitsPassability.Set(CheckIfBuildingPlacedProperly(_newBuilding));
                // A building that has not been bought yet cannot be deleted.
                ActiveBuildingCanBeDeleted.Set(false);
                SectorCanBeSaved.Set(CheckIfAllBuildingsArePlacedProperly());
                ActiveBuildingCanBeFlipped.Set(true);

                if (BuildingMadeActive != null)
                    BuildingMadeActive(_newBuilding);

                return true;
            }
            return false;
        }
        
        public void FlipBuilding()
        {
            // Flipping outside editing mode is a caller error and throws.
            if (SectorEditing == false)
                throw new Exception("Trying to flip while not editing");

            SectorBuildingContext building;

            if (_activeBuilding != null && _activeBuilding.TypeId > -1)
            {
                building = _activeBuilding;
            }
            else if (_newBuilding != null && _newBuilding.TypeId > -1)
            {
                building = _newBuilding;
            }
            else return;

            if (building != null && building.Context.Value.Building.Value != null)
            {
                // Only existing buildings go into _changedBuildings. The new building is sent with
                // its own buy command instead.
                if (building == _activeBuilding && !_changedBuildings.Contains(building))
                    _changedBuildings.Add(building);

                building.Context.Value.Building.Value.TemporaryPosition.Flipped = !building.Context.Value.Building.Value.TemporaryPosition.Flipped;

                if (BuildingFlipped != null)
                    BuildingFlipped(building);
            }
            SectorCanBeSaved.Set(CheckIfAllBuildingsArePlacedProperly());

            // The building is looked up again because the one flipped above may be the new one.
            SectorBuildingContext ab = null;
            if (_activeBuilding != null && _activeBuilding.Context.Value != null)
            {
                ab = _activeBuilding;
            }
            else if (_newBuilding != null && _newBuilding.Context.Value != null)
            {
                ab = _newBuilding;
            }
            if (ab != null && ab.Context.Value != null)
            {
                ab.Context.Value.FitsPassability.Set(CheckIfBuildingPlacedProperly(ab));
            }
        }

        public void DeleteBuilding()
        {
            // Deleting outside editing mode is a caller error and throws.
            if (SectorEditing == false)
                throw new Exception("Trying to delete while not editing");

            // There is nothing to delete when no existing building is active. A new building
            // cannot be deleted.
            if (_activeBuilding == null || _activeBuilding.TypeId < 0)
                return;

            SectorBuildingContext building = _activeBuilding;
            if (building.Context.Value.Building.Value != null)
            {
                // Deletion is only recorded here; the building stays in Buildings until the save
                // succeeds.
                _deletedBuildings.Add(building);
                if (BuildingDeleted != null)
                    BuildingDeleted(building);
            }
            SectorCanBeSaved.Set(CheckIfAllBuildingsArePlacedProperly());
            ActiveBuildingCanBeDeleted.Set(false);
            ActiveBuildingCanBeFlipped.Set(false);
        }

        public void MoveBuilding(long soId)
        {
            // A move is only allowed in editing mode; otherwise this throws.
            if (SectorEditing == false)
                throw new Exception("Trying to delete while not editing");

            if (_activeBuilding != null && _activeBuilding.TypeId > -1)
            {
                _activeBuilding.Context.Value.FitsPassability.Set(CheckIfBuildingPlacedProperly(_activeBuilding));
                if (BuildingMoved != null)
                    BuildingMoved(_activeBuilding);
            }
            else if (_newBuilding != null && _newBuilding.TypeId > -1)
            {
                _newBuilding.Context.Value.FitsPassability.Set(CheckIfBuildingPlacedProperly(_newBuilding));

                if (BuildingMoved != null)
                    BuildingMoved(_newBuilding);
            }
            else throw new InvalidOperationException("Inactive building was moved");

            SectorCanBeSaved.Set(CheckIfAllBuildingsArePlacedProperly());
        }

        private void ApplyEditing(Resources missingResources = null, Resources resourcesPrice = null)
        {
            if (_newBuilding != null && _newBuilding.TypeId > -1)
            {
                if (!IsResourceBuilding(_newBuilding.TypeId))
                {
                    // Non-resource buildings are bought at their temporary position. On success
                    // the building is added to Buildings and editing is closed.
                    new BuyBuildingCmd(
                        StaticData.GetObjectType(_newBuilding.TypeId),
                        _newBuilding.Context.Value.Building.Value.TemporaryPosition.X,
                        _newBuilding.Context.Value.Building.Value.TemporaryPosition.Y,
                        _newBuilding.Context.Value.Building.Value.TemporaryPosition.Flipped,
                        missingResources,
                        resourcesPrice,
                        _isInstantBuild
                    ).IfOk(
                        c =>
                        {
                            var cmd = (BuyBuildingCmd)c;
                            BuildingAppliedProcess(cmd, true);
                            FinishSectorEditingSuccess();
                        }).Execute();
                }
                else
                {
                    SceneObject soOre = null;
                    using (var user = AppModel.EditUser())
                    {
                        // A resource building is placed by upgrading the ore object at the same
                        // temporary position, not by a buy command.
                        SectorBuildingContext ore = Buildings.FirstOrDefault(b => _newBuilding.Context.Value.Building.Value.TemporaryPosition.Equals(b.Context.Value.Building.Value.TemporaryPosition));
                        if (ore != null && ore.IsOre())
                        {
                            SceneObject so = user.Sector.GetBuilding(ore.Context.Value.Building.Value.BuildingId);
                            if (so != null)
                            {
                                soOre = so;
                            }
                        }
                    }
                    if (soOre != null)
                    {
                        // In wizard mode, the building form is not opened after a uranium or
                        // titanite mine is built.
                        bool showBuildingInfo = !(WizardMode.Value && (_newBuilding.TypeId == BuildingTypeId.BuildingIdUraniumMine || _newBuilding.TypeId == BuildingTypeId.BuildingIdTitaniumShaft));

                        new UpgradeBuildingCmd(soOre, missingResources, resourcesPrice, _isInstantBuild).IfOk(
                            c =>
                            {
                                var cmd = (UpgradeBuildingCmd)c;
                                FinishSectorEditingSuccess();
                                BuildingUpgradedProcess(cmd, showBuildingInfo);
                            }).Execute();
                    }
                }
            }
            if (_activeBuilding != null && _activeBuilding.TypeId > -1)
            {
                if (!_changedBuildings.Contains(_activeBuilding))
                    _changedBuildings.Add(_activeBuilding);
            }
            // Moves and flips are written into the edit user's scene objects. Then the whole
            // scene, minus deleted ids, is sent along with the deleted id list.
            if (_changedBuildings.Count > 0)
            {
                List<long> deletedIds;
                List<SceneObject> so;
                using (UserEditContext user = AppModel.EditUser())
                {
                    foreach (SectorBuildingContext building in
                        from building in _changedBuildings
                        let so2 = user.Sector.Buildings.Find(b => building.Context.Value.Building.Value.BuildingId == b.Id)
                        where so2 != null
                        select building)
                    {
                        // ReSharper disable once PossibleNullReferenceException
                        user.Sector.Buildings.Find(b => building.Context.Value.Building.Value.BuildingId == b.Id).GraphicsInfo.X =
                            building.Context.Value.Building.Value.TemporaryPosition.X;
                        user.Sector.Buildings.Find(b => building.Context.Value.Building.Value.BuildingId == b.Id).GraphicsInfo.Y =
                            building.Context.Value.Building.Value.TemporaryPosition.Y;
                        user.Sector.Buildings.Find(b => building.Context.Value.Building.Value.BuildingId == b.Id).GraphicsInfo.IsMirrored =
                            building.Context.Value.Building.Value.TemporaryPosition.Flipped;
                    }

                    // Distinct is used because the same building can be deleted more than once in
                    // a session.
                    deletedIds = _deletedBuildings.Select(n => n.Context.Value.Building.Value.BuildingId).Distinct().ToList();
                    so = user.Sector.Buildings.Where(b => deletedIds.Contains(b.Id) == false).ToList();
                }
                new SaveSceneCmd(new Scene { SceneObjects = so }, deletedIds)
                    .IfOk(
                        c =>
                        {
                            var cmd = (SaveSceneCmd)c;
                            BuildingsSavedProcess(cmd, deletedIds);
                            FinishSectorEditingSuccess();
                        }).Execute();
            }
            // This runs right away, before the asynchronous commands above finish.
            _isInstantBuild = false;
        }

        public void ApplySectorEditing()
        {
            if (_newBuilding != null && _newBuilding.TypeId > -1)
            {
                using (var residentUser = AppModel.ReadUser())
                {
                    var constructingObject = residentUser.Buying.GetBuyingObject(StaticData.Current.SceneObjectTypes.FirstOrDefault(t => t.Id == _newBuilding.TypeId));
                    // When the one-at-a-time build limit is reached, the worker popup opens.
                    // Closing it calls ApplySectorEditing again, which checks again. Instant
                    // builds skip this.
                    if (constructingObject.Buyable.Status == BuyableStatus.ObjectBuyAtOneTimeLimitReached && !_isInstantBuild)
                    {
                        AppViewModel.OverlayForms.Open(PopupType.BuyWorkerPopup, new BuyWorkerPopupContext.State(constructingObject, OnBuyWorkerPopupClosed));
                        return;
                    }

                    // The availability check is handed ApplyEditing as its continuation, so a
                    // false result means it either handles the case itself or cancels.
                    if (!ConstructionHelper.CheckConstructionAvailability(constructingObject, ApplyEditing, _isInstantBuild))
                        return;
                }
            }

            ApplyEditing();
        }

        public void CancelSectorEditing()
        {
            SetSectorEditingState(false);

            foreach (SectorBuildingContext sceneObjectContext in Buildings)
            {
                if (sceneObjectContext.HasInfoContext)
                {
                    sceneObjectContext.Context.Value.SetBuildingEditing(false);
                    // Resource buildings go back to Slot and all other buildings to
                    // Placed, the same as after a successful apply.
                    sceneObjectContext.Context.Value.SetOnSectorState(IsResourceBuilding(sceneObjectContext.TypeId)
                        ? SectorBuildingInfoContext.BuildingOnSectorState.Slot
                        : SectorBuildingInfoContext.BuildingOnSectorState.Placed);
                    // Unsaved temporary positions are thrown away.
                    sceneObjectContext.Context.Value.ResetPosition();
                }
            }

            if (SectorEditingCancelled != null)
                SectorEditingCancelled();

            _newBuilding = null;
            _activeBuilding = null;
            _isInstantBuild = false;
        }

        public void PickUpTreasure(int id, Resources typeAndValue)
        {
            using (var editUser = AppModel.EditUser())
            {
                // Caps each resource at 1 before the click is reported, so the value sent is only
                // a marker of which kind of box was picked up.
                typeAndValue.ThresholdMax(new Resources(0, 1, 1, 1, 0, 0, 0));

                editUser.Treasure.ClickTreasureBox(editUser.Id, typeAndValue);

                // id is an index into _treasures, not a fixed key. After a removal the rest shift
                // down, so every remaining treasure is given its new index to keep later clicks
                // pointing at the right entry.
                _treasures.RemoveAt(id);
                for (int i = 0; i < _treasures.Count; i++)
                {
                    _treasures[i].Set(i);
                }
                
                Treasures.Clear();
                Treasures.Set(_treasures);
            }
        }

        private void BuildingAppliedProcess(BuyBuildingCmd cmd, bool showBuildingForm)
        {
            var newBuilding = new SectorBuildingContext();
            newBuilding.Set(cmd.Response.Value.Id);
            Buildings.Add(newBuilding);

            if (OnSectorEditingApplied != null)
                OnSectorEditingApplied(cmd.Response.Value.Id);

            if (showBuildingForm)
            {
                using (var readUser = AppModel.ReadUser())
                {
                    SceneObject so = readUser.Sector.GetBuilding(cmd.Response.Value.Id);
                    // Types above 280 count as PvP, except 600 and 800. PvP and defence buildings
                    // do not open the building form after purchase.
                    bool isPvP = so.TypeId > 280 && so.TypeId != BuildingTypeId.BuildingIdCyborgLaboratory && so.TypeId != BuildingTypeId.BuildingIdExtractorRig;
                    bool isDefenceBuildingPvP = BuildingTypeId.BuildingIdsDefence.Contains(so.TypeId);

                    if (!isPvP && !isDefenceBuildingPvP)
                    {
                        AppViewModel.Forms.OpenBuilding(so);
                    }
                }
            }
        }

        public void BuildingUpgradedProcess(UpgradeBuildingCmd cmd, bool showBuildingForm)
        {
            var building = Buildings.Find(b => b.Context.Value.Building.Value != null && b.Context.Value.Building.Value.BuildingId == cmd.Response.Value.Id);
            if (building != null)
            {
                building.Context.Value.ResetPosition();
            }

            if (showBuildingForm)
            {
                using (var readUser = AppModel.ReadUser())
                {
                    SceneObject so = readUser.Sector.GetBuilding(cmd.Response.Value.Id);

                    AppViewModel.Forms.OpenBuilding(so);
                }
            }
        }

        private void BuildingsSavedProcess(SaveSceneCmd cmd, List<long> deletedIds)
        {
            int index;
            // Looks the index up again after every removal, since each removal shifts the indexes
            // that follow.
            while ((index = Buildings.FindIndex(b => b.Context.Value.Building.Value != null && deletedIds.Contains(b.Context.Value.Building.Value.BuildingId))) >= 0)
            {
                Buildings.Remove(index);
            }

            // The lists are set to null, not emptied, so later code must assign new lists before
            // using them. CreateNewBuilding and EnterSectorEditing both do this.
            _changedBuildings = null;
            _deletedBuildings = null;
            _activeBuilding = null;
            _newBuilding = null;
            _isInstantBuild = false;
        }

        private void FinishSectorEditingSuccess()
        {
            // The type is saved before _newBuilding is cleared, so another copy of a defence
            // building can be offered right away.
            int oldType = _newBuilding != null ? _newBuilding.TypeId : -1;

            SetSectorEditingState(false);

            foreach (var sc in Buildings)
            {
                if (sc.HasInfoContext)
                {
                    sc.Context.Value.SetOnSectorState(IsResourceBuilding(sc.TypeId)
                        ? SectorBuildingInfoContext.BuildingOnSectorState.Slot
                        : SectorBuildingInfoContext.BuildingOnSectorState.Placed);
                }
            }

            if (SectorEditingApplied != null)
                SectorEditingApplied();

            _newBuilding = null;
            _activeBuilding = null;
            _isInstantBuild = false;

            if (oldType >= 0)
                CheckIfNewEnumerousBuildingNeeded(oldType);
        }

        private void SetSectorEditingState(bool state)
        {
            SectorEditing.Set(state);
            foreach (SectorBuildingContext sc in Buildings)
            {
                if (sc.HasInfoContext)
                {
                    sc.Context.Value.SetBuildingEditing(state);
                }
            }
        }

        public void OnSectorMoveFinished()
        {
            if (_moveToBuilding == null) return;
            _moveToBuilding = null;
        }

        public void OnSectorMoveStarted()
        {
        }

        public void HideAllSelectors()
        {
        }
    }
}
