/*
 * Shows the local storage of a resource-producing building and lets the player collect from it.
 * Set records which building to track and marks the context dirty. Refresh then fills the resource
 * id, the bonus type and the current and next level limits. Refresh and the periodic
 * RefreshOnNormalized both go through RefreshProperties, which updates amount, fill ratio,
 * time-to-full and whether collecting is possible. RefreshProperties also stores the truncated
 * stored amount in _storageValue, which OnCollectResources checks before it opens the user for
 * editing.
 */
using System;
using Assets.Model.Base;
using Assets.Model.Base.Common.Misc;
using Assets.Model.Base.Gameplay;
using Assets.Model.Base.Gameplay.Common;
using Assets.Model.Base.Gameplay.Common.SceneObjects;
using Assets.Model.Base.Gameplay.Common.SceneObjectTypes.Info;
using Assets.ViewModel.Base.Common.Contextes;
using Assets.ViewModel.Base.Common.Contextes.Core;
using Assets.ViewModel.Base.Controls;
using Assets.Model.Base.Gameplay.Users.Data;

namespace Assets.ViewModel.Base.Forms.BuildingInfo
{
    /// <summary> Вью-модель информации о производимых ресурсах здания </summary>
    public class ResourcePerfomanceContext : RefreshableContext
    {
        /// <summary> Текущее количество ресурсов в локальном хранилище </summary>
        private int _storageValue;

        #region Properties

        /// <summary> Локальное хранилище для текущего уровня здания </summary>
        public readonly ResourcesContext CurrLevelStorageLimit = new ResourcesContext();

        /// <summary> Локальное хранилище для следующего уровня здания </summary>
        public readonly ResourcesContext NextLevelStorageLimit = new ResourcesContext();

        /// <summary> Тип бонуса, который производит здание (напр., битва) </summary>
        public readonly IntProperty BonusTypeId = new IntProperty();

        /// <summary> Количество производимых ресурсов </summary>
        public readonly ResourcesContext ResStorageLimit = new ResourcesContext();

        /// <summary> Текущее количество доступных ресурсов </summary>
        public readonly ResourcesContext CurrResAmount = new ResourcesContext();

        /// <summary> Объект для поиска позиции данного объекта по его модели </summary>
        private readonly SceneObjectFinder _soFinder = new SceneObjectFinder();

        /// <summary> Заполнение хранилища в процентах </summary>
        public readonly DoubleProperty StoragePercent = new DoubleProperty();

        /// <summary> Текст с информацией о производимых ресурсах </summary>
        public readonly StringProperty LeftTimeToFillStorage = new StringProperty();

        /// <summary> Полное ли хранилище </summary>
        public readonly BoolProperty IsStorageFull = new BoolProperty();

        /// <summary> Список типов производимых ресурсов </summary>
        public readonly StringProperty ProducedResources = new StringProperty();

        /// <summary> Ид ресурса производимого сооружением </summary>
        public readonly IntProperty ResourceId = new IntProperty();

        /// <summary> Можно ли собрать </summary>
        public readonly BoolProperty CanCollect = new BoolProperty();

        #endregion

        public ResourcePerfomanceContext()
        {
        }

        /// <summary> The set. </summary>
        public void Set( SceneObject sceneObjectRef )
        {
            // Only records the object; all data is read later in Refresh, against whatever user
            // model is current then.
            _soFinder.SetObject(sceneObjectRef);
            MarkAsDirty();
        }

        /// <summary>
        /// Override
        /// </summary>
        /// <param name="user"></param>
        protected override void Subscribe( UserReadContext user )
        {
            // Turns on periodic updates so the fill level and remaining time keep changing while
            // the form is open.
            Subscriber.EnableOnNormalized( user );
        }

        protected override void OnDisabled()
        {
            // Stops periodic updates when the context is disabled, so nothing ticks for a hidden
            // form.
            Subscriber.DisableOnNormalized();
        }

        protected override void RefreshOnNormalized( UserReadContext user )
        {
            var clickerSO = _soFinder.GetCorrespondingObject( user );
            if( clickerSO == null )
            {
                return;
            }

            var levelInfo = BuildingInfoHelper.GetBuildingLevelInfo( clickerSO );

            if( levelInfo == null
                || clickerSO.BuildingInfo.LocalStorage == null
                || levelInfo.LocalStorageLimit == null )
            {
                // A building without a local storage, its limit or level info stops the periodic
                // updates. Refresh turns them back on if such data appears later.
                Subscriber.DisableOnNormalized();
                return;
            }

            RefreshProperties( user, clickerSO, levelInfo );
        }

        /// <summary> The refresh. </summary>
        /// <param name="user"> The user. </param>
        protected override void Refresh( UserReadContext user )
        {
            var clickerSO = _soFinder.GetCorrespondingObject( user );
            if( clickerSO == null )
            {
                return;
            }

            var levelInfo = BuildingInfoHelper.GetBuildingLevelInfo( clickerSO );

            if( levelInfo == null
                || clickerSO.BuildingInfo.LocalStorage == null
                || levelInfo.LocalStorageLimit == null )
            {
                // Unlike the periodic path, a full refresh leaves the subscription as it is when
                // storage data is missing.
                return;
            }

            if( !Subscriber.IsOnNormalizedEnabled )
            {
                // Re-enables periodic updates that RefreshOnNormalized may have switched off.
                Subscriber.EnableOnNormalized( user );
            }

            RefreshProperties( user, clickerSO, levelInfo );

            var type = user.Resources.GetResourceTypeId( levelInfo.LocalStorageLimit );
            // Maps the limit's resource type to the index 0–3 the view uses. Any other type leaves
            // ResourceId at its previous value.
            switch ( type )
            {
                case ResourceTypeId.Money:
                    ResourceId.Set(0);
                    break;
                case ResourceTypeId.Uranium:
                    ResourceId.Set(1);
                    break;
                case ResourceTypeId.Titanite:
                    ResourceId.Set(2);
                    break;
                case ResourceTypeId.Silver:
                    ResourceId.Set(3);
                    break;
            }

            BonusTypeId.Set( (int)BuildingBonusHelper.GetBuildingBonusType( clickerSO ) );
            CurrLevelStorageLimit.Set( levelInfo.LocalStorageLimit );

            // With a negative next level, or no level info for it, NextLevelStorageLimit keeps the
            // value from the previous building.
            if (clickerSO.NextLevel < 0)
            {
                return;
            }

            var nextLevelInfo = clickerSO.Type.BuildingInfo.GetLevelInfo(clickerSO.NextLevel);
            if( nextLevelInfo == null )
            {
                return;
            }

            NextLevelStorageLimit.Set( nextLevelInfo.LocalStorageLimit );
        }

        /// <summary>
        /// Refresh common properties
        /// </summary>
        private void RefreshProperties( UserReadContext user, SceneObject sceneObject, BuildingLevelInfo buildingLevelInfo)
        {
            if (sceneObject == null)
            {
                return;
            }

            CanCollect.Set( ResourcesCapacityHelper.GetCanCollect( user, sceneObject ) );

            ResStorageLimit.Set( buildingLevelInfo.LocalStorageLimit );
            CurrResAmount.Set( sceneObject.BuildingInfo.LocalStorage );

            ProducedResources.Set( BuildingInfoHelper.GetProducedResourcesString( sceneObject, buildingLevelInfo ));

            // Divides the stored amount by the limit, so the result is a ratio and is not
            // multiplied by 100.
            StoragePercent.Set( sceneObject.BuildingInfo.LocalStorage.GetAny() / buildingLevelInfo.LocalStorageLimit.GetAny() );
            // The cast truncates toward zero. For example, 0.6 stored becomes 0, so
            // OnCollectResources does nothing until a later refresh sees at least 1.
            _storageValue = (int)sceneObject.BuildingInfo.LocalStorage.GetAny();
            var leftTime = user.Sector.GetLocalStorageFullTime( sceneObject.Id );

            LeftTimeToFillStorage.Set( BuildingInfoHelper.GetStorageFillingLeftTimeString( leftTime ) );
            // A zero time-to-full means the storage is already full.
            IsStorageFull.Set( leftTime == TimeSpan.Zero );
        }

        public void OnCollectResources()
        {
            // Uses the value from the last refresh, so a collect clicked before any refresh has
            // run is ignored.
            if( _storageValue == 0 )
            {
                return;
            }
            // The edit user is disposed at the end of the using block, after the click and the
            // CanCollect update.
            using( var editUser = AppModel.EditUser() )
            {
                // The object is looked up in the edited model, so the collect acts on that model's
                // copy of the building.
                var clickerSceneObject = _soFinder.GetCorrespondingObject( (UserReadContext)editUser );

                // Collects only when the user's storage has room; otherwise a full-storage
                // notification is pushed and nothing is collected.
                if( editUser.Sector.CheckStorageResourceCapacity( clickerSceneObject ) )
                {
                    editUser.Sector.ClickResourceBuilding( clickerSceneObject );
                    // CanCollect is recomputed right away from the edited model instead of waiting
                    // for the next periodic update.
                    CanCollect.Set( ResourcesCapacityHelper.GetCanCollect( editUser, clickerSceneObject ) );
                }
                else
                {
                    AppModel.Notifications.Push("forms-clickers-fullstorage", NotificationGroupId.Building);
                }
            }
        }
    }
}
