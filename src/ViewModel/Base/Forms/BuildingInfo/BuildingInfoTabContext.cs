using System;
using Assets.Model.Base.Common.Localization;
using Assets.Model.Base.Common.Misc;
using Assets.Model.Base.Gameplay;
using Assets.Model.Base.Gameplay.Common.SceneObjects;
using Assets.Model.Base.Gameplay.Common.SceneObjectTypes.Info;
using Assets.Model.Base.Gameplay.Normalization;
using Assets.Model.Base.Gameplay.Quests.Data;
using Assets.ViewModel.Base.Common.Contextes;
using Assets.ViewModel.Base.Common.Contextes.Core;
using Assets.ViewModel.Base.Controls;

namespace Assets.ViewModel.Base.Forms.BuildingInfo
{
    /// <summary> Вью-модель таб колнтроллера BuildingInfoController </summary>
    public class BuildingInfoTabContext : RefreshableContext
    {
        #region Properties

        /// <summary> Признак того, что нужно отображать кнокпи ремонта и улучшения </summary>
        public readonly BoolProperty DefenceButtonsVisibility = new BoolProperty();

        /// <summary> Признак необходимости отображения таб-блока с информацией о времени и цене улучшения </summary>
        public readonly BoolProperty ConstructionInfoVisibility = new BoolProperty();

        /// <summary> Признак необходимости отображения таб-блока с боевыми характеристиками </summary>
        public readonly BoolProperty BattleParametersVisibility = new BoolProperty();

        /// <summary> Признак необходимости отображения таб-блока с информацией о выполнении достижения, необходимого для разблокировки </summary>
        public readonly BoolProperty AchievementProgressVisibility = new BoolProperty();

        /// <summary> Расширенная информация о состоянии здания </summary>
        public readonly IntProperty LockedStateId = new IntProperty();

        /// <summary> Тип описания </summary>
        public readonly IntProperty DescriptionTypeId = new IntProperty();

        /// <summary> Тип отображаемой информации о постройке </summary>
        public readonly IntProperty ConstructionInfoTypeId = new IntProperty();

        /// <summary> Признак, что здание доступно </summary>
        public readonly BoolProperty IsAvailable = new BoolProperty();

        /// <summary> Тип состояния здания  </summary>
        public readonly IntProperty BuildingStateTypeId = new IntProperty();

        /// <summary> Режим отображения окна </summary>
        public readonly IntProperty BuildingModeId = new IntProperty();

        /// <summary> Признак максимального уровня </summary>
        public readonly BoolProperty IsMaxLevel = new BoolProperty();

        /// <summary> Текущий уровень (понадобилось, т.к. в ViewModel нет данных об уровнях зданий </summary>
        public readonly IntProperty Level = new IntProperty();

        /// <summary> Визитка </summary>
        public readonly BuildingDescriptionContext Description = new BuildingDescriptionContext();

        /// <summary> Прогресс взятия достижений для достроек-сказок и арктуриан (тех, которые есть на стартовой локации) </summary>
        public readonly StatueAchievementProgressContext StatueProgress = new StatueAchievementProgressContext();

        /// <summary> Характеристики здания </summary>
        public readonly BuildingCharacteristicsContext Characteristics = new BuildingCharacteristicsContext();

        /// <summary> Необходимые здания для постройки </summary>
        public readonly RequiredObjectsContext RequiredObjects = new RequiredObjectsContext();

        /// <summary> Информация о цене постройки/апгрейда здания </summary>
        public readonly BuildingSaleInfoContext SaleInfo = new BuildingSaleInfoContext();

        /// <summary> Таб, содержащий контрол апгрейда </summary>
        public readonly UpgradeObjectContext UpgradeObject = new UpgradeObjectContext();

        /// <summary> Кнопки, относящиеся к постройкам боевого назначения </summary>
        public readonly DefenceBuildingControlsContext DefenseBuildingControlls = new DefenceBuildingControlsContext();

        /// <summary> бункер </summary>
        public readonly AutoHideBunkerContext AutoHideBunker = new AutoHideBunkerContext();

        /// <summary> Лейбл времени постройки </summary>
        public readonly StringProperty BuildTimeLabel = new StringProperty();

        /// <summary> Лейбл Build / Upgrade </summary>
        public readonly StringProperty BuildTitleLabel = new StringProperty();

        /// <summary> Лейбл кнопки мгновенной постройки </summary>
        public readonly StringProperty InstantBuildButtonLabel = new StringProperty();

        /// <summary> Объект поиска здания по подмодели </summary>
        private readonly SceneObjectFinder _soFinder = new SceneObjectFinder();

        /// <summary> Объект для поиска текущего робота в окне апргаейда </summary>
        private readonly SceneObjectFinder _currentRobotFinder = new SceneObjectFinder();

        /// <summary> ИД слота, в котором строится робот в информации о роботе </summary>
        private int? _slotId;

        /// <summary> нужно ли вызывать метод апдейта для UpgradeObject </summary>
        private bool _isUpgradeObjectControlDirty;

        /// <summary> Id недостающего достижения (он может быть не закрыт как из-за недостающего уровня, так и из-за недостающего зданияЮ так что объединить все в один флаг не вариант) </summary>
        private int? _missingAchievementId;

        #endregion

        /// <summary> Конструктор </summary>
        public BuildingInfoTabContext()
        {
        }

        /// <summary> Устанавливает данные </summary>
        /// <param name="objectRef"> ссылка на здание </param>
        /// <param name="slotId">ИД домика, в котором строится робот </param>
        public void Set( SceneObject objectRef, int? slotId = null )
        {
            // Remember the building and robot slot; the actual scene object is looked up again
            // from the user model on every refresh, so stale references are never read.
            _soFinder.SetObject( objectRef );
            _slotId = slotId;

            // A new target means the upgrade control must be rebuilt on the next subscribe;
            // SetUpgradeObject only acts while this flag is set.
            _isUpgradeObjectControlDirty = true;
            // Clear any robot from a previous call so the short overload never shows the old
            // robot's price offset.
            _currentRobotFinder.Reset();

            // The short overload always falls back to Info mode; the longer overload overrides it
            // right after.
            BuildingModeId.Set( (int)BuildingInfoContext.BuildingInfoMode.Info );

            MarkAsDirtyAndResubscribe();
        }

        /// <summary> Устанавливает данные </summary>
        /// <param name="objectRef"> Ссылка на здание </param>
        /// <param name="slotId">ИД домика, в котором строится робот </param>
        /// <param name="currentRobotRef"> ссылка на робота </param>
        /// <param name="mode">Режим отображения контекста</param>
        public void Set( SceneObject objectRef, int? slotId, SceneObject currentRobotRef, BuildingInfoContext.BuildingInfoMode mode )
        {
            // Runs the full reset first, so the mode and robot set below are not wiped out by it.
            Set( objectRef, slotId );
            BuildingModeId.Set( (int)mode );

            if( currentRobotRef != null )
            {
                _currentRobotFinder.SetObject( currentRobotRef );
            }
        }

        /// <summary> Подписывается на события, регистрируя методы обновления </summary>
        /// <param name="user">Подмодель игрока</param>
        protected override void Subscribe( UserReadContext user )
        {
            // If the building no longer exists in this user model (for example it was removed),
            // nothing is subscribed and the window keeps its last values.
            var so = _soFinder.GetCorrespondingObject( user );

            if( so == null )
            {
                return;
            }

            // Level, construction, type, removal and buyability changes all mark the context for a
            // full Refresh.
            Subscriber.Enable( so.ConstructionInfo.Constructable.OnLevelChanged );
            Subscriber.Enable( so.ConstructionInfo.Constructable.OnConstructionStarted );
            Subscriber.Enable( so.ConstructionInfo.Constructable.OnTypeChanged );
            Subscriber.Enable<SceneObject>( user.Sector.OnBuildingsRemoved );
            Subscriber.Enable( so.BuyableOnChanged );
            Subscriber.Enable( so.ConstructionInfo.Constructable.OnConstructionFinished );

            // Detach the construction-started handler before SetUpgradeObject may attach it again,
            // so repeated resubscribes never stack duplicate handlers.
            if( _isUpgradeObjectControlDirty )
            {
                UpgradeObject.OnSceneObjectConstructionStarted -= UpgradeObject_OnSceneObjectChanged;
            }

            SetUpgradeObject( so );
            Subscriber.EnableOnNormalized();
        }

        /// <summary>
        /// Called on each normalization tick; only the time label changes there, so the rest of the
        /// window is not rebuilt every tick.
        /// </summary>
        protected override void RefreshOnNormalized( UserReadContext user )
        {
            var so = _soFinder.GetCorrespondingObject( user );

            if( so == null )
            {
                return;
            }

            SaleInfo.UpdateTime( user, so );
        }

        /// <summary> Метод обновления данных объекта-рефернса </summary>
        /// <param name="user">Подмодель пользователя</param>
        protected override void Refresh( UserReadContext user )
        {
            var so = _soFinder.GetCorrespondingObject( user );

            if( so == null )
            {
                return;
            }

            // Also fills _missingAchievementId, which SetStatueProgress reads later in this same
            // refresh, so this call must come first.
            var buildingState = BuildingInfoHelper.GetBuildingStateType( user, so, out _missingAchievementId );
            var buildingtypeInfo = so.Type.BuildingInfo;
            var functionalType = BuildingInfoHelper.GetBuildingFunctionalType( so );
            var mode = (BuildingInfoContext.BuildingInfoMode)BuildingModeId.Value;
            var level = BuildingInfoHelper.GetBuildingLevel( so );
            var buildingLevelInfo = buildingtypeInfo.GetLevelInfo( level );
            var constructionInfoType = BuildingInfoHelper.GetConstructionInfoType( so, buildingState, mode );
            // Type ids 199 and 198 are treated as teleports: they always get the build labels,
            // never the upgrade ones.
            var isTeleport = so.TypeId == 199 || so.TypeId == 198;

            Level.Set( level );
            SetStateDependentInfo( user, so, buildingState );
            Characteristics.Set( user, so, buildingState );

            ConstructionInfoTypeId.Set( (int)constructionInfoType );
            IsAvailable.Set( constructionInfoType == BuildingInfoHelper.BuildingConstructionInfoType.ConstructionInfo );
            IsMaxLevel.Set( so.IsMaxLevel );

            BuildingStateTypeId.Set( (int)buildingState );
            DefenceButtonsVisibility.Set( BuildingInfoHelper.GetDefenceButtonsVisibility( so, buildingtypeInfo, buildingState ) );

            Description.SetDescriptionInfo( user, so );
            // Built defensive buildings always report 0 here; every other building reuses the
            // construction info type.
            LockedStateId.Set( so.IsBuilt && buildingtypeInfo.IsDefensive ? 0 : ConstructionInfoTypeId.Value );

            BuildTimeLabel.SetLocalizedValue( so.IsBuilt
                                                  ? "controls-common-upgrade-upgradeButtonControl_label2"
                                                  : "forms-formBuildingShop_buildingItemRenderer_built_time" );

            var buildTitleTag = String.Empty;
            // Broken wins over built: a broken building shows the repair title even when it could
            // be upgraded.
            if( so.BuildingInfo.Broken )
            {
                buildTitleTag = "forms-formBuildingInfo_repairLabel";
            }
            else if( so.IsBuilt && !isTeleport )
            {
                buildTitleTag = "forms-formBuildingInfo_upgradeLabel";
            }
            else
            {
                buildTitleTag = "forms-formBuildingInfo_buildLabel";
            }

            BuildTitleLabel.SetLocalizedValue( buildTitleTag );
            InstantBuildButtonLabel.SetLocalizedValue( so.IsBuilt && !isTeleport
                                                           ? "forms-formBuildingInfo_upgrade_instantly"
                                                           : "forms-formBuildingInfo_build_instantly" );

            // The cost and time block is hidden only in Info mode.
            ConstructionInfoVisibility.Set( mode != BuildingInfoContext.BuildingInfoMode.Info );
            if( functionalType == BuildingInfoHelper.BuildingFunctionType.Defense )
            {
                DefenseBuildingControlls.Set( user, so );
            }

            // Battle stats need all three: a defence building, defence bonus points on the current
            // level, and a troop type.
            var parametersVisibility = functionalType == BuildingInfoHelper.BuildingFunctionType.Defense
                                       && buildingLevelInfo.DefenceBonusPoints.HasValue
                                       && BuildingInfoHelper.GetTroopTypeId( so, buildingtypeInfo ).HasValue;

            BattleParametersVisibility.Set( parametersVisibility );
            AutoHideBunker.Set( user, so );
        }

        /// <summary> Устанавливает данные, зависящие от состояния </summary>
        /// <param name="user"> объект подмодели пользователя </param>
        /// <param name="sceneObject"> Ссылка на объект </param>
        /// <param name="buildingStateType"> Тип состояния </param>
        private void SetStateDependentInfo( UserReadContext user, SceneObject sceneObject, BuildingInfoHelper.BuildingStateType buildingStateType )
        {
            // Null when no robot was passed; SaleInfo then shows the plain price with no suffix.
            var activeRobot = _currentRobotFinder.GetCorrespondingObject( user );

            switch( buildingStateType )
            {
                case BuildingInfoHelper.BuildingStateType.Locked:
                    {
                        RequiredObjects.Set( sceneObject );
                        AchievementProgressVisibility.Set( false );
                        break;
                    }
                default:
                    {
                        AchievementProgressVisibility.Set( false );
                        break;
                    }
                case BuildingInfoHelper.BuildingStateType.LockedRequireAchievement:
                    {
                        SetStatueProgress( user, sceneObject, buildingStateType );
                        break;
                    }
            }

            // Runs for every state, including locked ones, so cost info is always current.
            SaleInfo.Set( user, sceneObject, activeRobot );
        }

        /// <summary> Устанавливает параметры, относящиеся к объектам-достройкам </summary>
        /// <param name="user"> объект подмодели пользователя </param>
        /// <param name="sceneObject"> Ссылка на объект </param>
        /// <param name="buildingState"> Тип состояния </param>
        private void SetStatueProgress( UserReadContext user, SceneObject sceneObject, BuildingInfoHelper.BuildingStateType buildingState )
        {
            // Stays false when the achievement check is skipped, so visibility then depends only
            // on the other two flags.
            var isCompleted = false;

            var isAchievement = sceneObject.Type.BuildingInfo.GroupId == BuildingGroupId.DecorForLand; // для арктуриан
            var isRequiredForLock = buildingState == BuildingInfoHelper.BuildingStateType.LockedRequireAchievement;

            if( isRequiredForLock && _missingAchievementId.HasValue && isAchievement )
            {
                var quest = user.Quests.GetStateByPrototype( _missingAchievementId.Value );

                // With no quest state the visibility flag keeps its previous value, because the
                // return skips the assignment below.
                if( quest == null )
                {
                    return;
                }

                isCompleted = quest.StateId == QuestStateId.Completed;
                if( !isCompleted )
                {
                    StatueProgress.Set( user, quest );
                }
            }

            AchievementProgressVisibility.Set( isAchievement && !isCompleted && isRequiredForLock );
        }

        /// <summary> Устанавливает объект здания </summary>
        /// <param name="so"> Объект здания </param>
        private void SetUpgradeObject( SceneObject so )
        {
            // Built or in-progress buildings get the upgrade control; other buildings get the
            // construct control, which reports when construction starts.
            if( so.IsBuilt || so.InProgress )
            {
                if( _isUpgradeObjectControlDirty )
                {
                    UpgradeObject.SetSceneObjectForUpgrade( _soFinder.GetCorrespondingObject() );
                }
            }
            else if( _isUpgradeObjectControlDirty )
            {
                // Detached again in Subscribe before the next call here, so at most one handler is
                // attached at a time.
                UpgradeObject.OnSceneObjectConstructionStarted += UpgradeObject_OnSceneObjectChanged;
                UpgradeObject.SetSceneObjectForContruct( so.Type, _slotId, _currentRobotFinder.GetCorrespondingObject() );
            }
        }

        /// <summary> Обработчик события начала постройки </summary>
        private void UpgradeObject_OnSceneObjectChanged( UserReadContext user, SceneObject so )
        {
            // Once construction starts, the window follows the new scene object; it is no longer
            // tied to the type preview.
            _soFinder.SetObject( so );

            SetUpgradeObject( so );
            // Rebuilds the subscriptions against the new object; the dirty flag is still set, so
            // the control is refreshed.
            MarkAsDirtyAndResubscribe();
        }
    }
}
