/*
 * Holds the price, time, level, experience and construction-item requirements for building,
 * upgrading or repairing a building. The owner calls Set to fill everything for the building's
 * next level, optionally netting out the price of a robot being replaced. UpdateTime can also be
 * called on its own to refresh only the timer text. SetFake fills a few properties with fixed
 * sample values for design-time previews.
 */
using System;
using Assets.Model.Base.Common.Localization;
using Assets.Model.Base.Gameplay;
using Assets.Model.Base.Gameplay.Common;
using Assets.Model.Base.Gameplay.Common.SceneObjects;
using Assets.Model.Base.Gameplay.Common.SceneObjectTypes.Info;
using Assets.Model.Base.Gameplay.Normalization;
using Assets.Model.Base.Gameplay.Users.Data;
using Assets.ViewModel.Base.Common.Contextes;
using Assets.ViewModel.Base.Common.Contextes.Core;
using Assets.ViewModel.Base.Controls;
using Assets.Model.Base.Common.Misc;
using Assets.Model.Base.Gameplay.Items.Data;

namespace Assets.ViewModel.Base.Forms.BuildingInfo
{
    /// <summary> Вью-модель информации о цене и требованиях к покупке/апгрейду здания </summary>
    public class BuildingSaleInfoContext : SimpleContext
    {
        #region Properties

        /// <summary> Время, необходимое для постройки </summary>
        public readonly StringProperty ConstructionSeconds = new StringProperty();

        /// <summary> Требуемый уровень пользователя </summary>
        public readonly IntProperty RequiredUserLevel = new IntProperty();

        /// <summary> Контрол - список ресурсов цены обычной постройки </summary>
        public readonly ResourcesContext Price = new ResourcesContext();

        /// <summary> контрол - список ресурсов цены ускоренной постройки </summary>
        public readonly ResourcesContext GoldMoneyPrice = new ResourcesContext();

        /// <summary> The experience. </summary>
        public readonly IntProperty Experience = new IntProperty();

        /// <summary> Признак бесплатности сооружения </summary>
        public readonly BoolProperty IsFree = new BoolProperty();

        #endregion

        /// <summary> Конструктор </summary>
        public BuildingSaleInfoContext()
        {
        }

        /// <summary> Установить информацию для дизайнера, Устанавливает фейковые данные </summary>
        public void SetFake()
        {
            // Fixed sample values only; the gold price list and the construction-item counters are
            // left untouched.
            ConstructionSeconds.Set( TimeSpan.FromSeconds( 4000 ).ToString() );
            RequiredUserLevel.Set( 5 );
            Price.Set( new Resources( 1000, 500, 250, 100, 0, 0, 0 ), string.Empty );
            Experience.Set( 15 );
        }

        /// <summary> Устанавливает данные </summary>
        /// <param name="user"> Модель пользователя </param>
        /// <param name="sceneObject"> Ссылка на объект </param>
        /// <param name="currentRobotRef"></param>
        public void Set( UserReadContext user, SceneObject sceneObject, SceneObject currentRobotRef )
        {
            var saleInfo = sceneObject.Type.SaleableInfo;
            var nextLevel = sceneObject.NextLevel;

            // Exits when the next level is negative or above the number of level infos, so every
            // property keeps whatever the previous call set.
            if( nextLevel < 0 || nextLevel > saleInfo.LevelInfos.Length )
            {
                return;
            }

            var levelInfo = saleInfo.GetLevelInfo( nextLevel );

            // Refreshes the timer text from the same object before the price fields are filled.
            UpdateTime( user, sceneObject );

            if( levelInfo.RequiredUserLevel.HasValue )
            {
                RequiredUserLevel.Set( levelInfo.RequiredUserLevel.Value );
            }
            else
            {
                // A level with no user-level requirement shows 0 rather than the previous
                // building's value.
                RequiredUserLevel.Set( default( int ) );
            }

            // A broken building counts as free, so the regular price list is cleared below while a
            // repair is shown.
            IsFree.Set( levelInfo.Price.IsEmpty() || sceneObject.BuildingInfo.Broken );

            var price = user.Shop.GetPrice( sceneObject.Type, sceneObject.NextLevel );
            var changingPriceSuffix = String.Empty;

            // When a robot is being replaced, the shown price is the new one minus the current
            // robot's level-1 price. For gold prices 300 and 100 the suffix reads " (300 - 100)".
            if( currentRobotRef != null )
            {
                var currentRobotResource = user.Shop.GetPrice( currentRobotRef.Type, 1 );
                changingPriceSuffix = string.Format( " ({0} - {1})", price.GoldMoney, currentRobotResource.GoldMoney );
                price = Resources.Substract(price, currentRobotResource);
            }

            // IsFree is read back through its property, so it reflects the value set just above.
            if( IsFree )
            {
                Price.Set( null, string.Empty );
            }
            else
            {
                Price.Set( price, changingPriceSuffix, sceneObject.Buyable.MissingResources );
            }

            // The instant price is filled even for free buildings, since it comes from a separate
            // shop lookup.
            GoldMoneyPrice.Set( user.Shop.GetInstantPrice( sceneObject.Type, nextLevel ), string.Empty,
                               sceneObject.InstantBuyable.MissingResources );

            // Construction items count only when the level lists that item type with a positive
            // count. For example, 3 required with 2 in storage sets the enough flag to false on
            // both lists.
            if( levelInfo.RequiredItemsCountByTypeId != null && levelInfo.RequiredItemsCountByTypeId.ContainsKey( (int)ItemTypeId.ConstractionItem )
                && levelInfo.RequiredItemsCountByTypeId[(int)ItemTypeId.ConstractionItem] > 0 )
            {
                var itemsInStorage = user.Items.GetItemsCount( (int)ItemTypeId.ConstractionItem );
                var itemsRequired = levelInfo.RequiredItemsCountByTypeId[(int)ItemTypeId.ConstractionItem];

                Price.SetConstructionItems(itemsRequired, itemsInStorage >= itemsRequired, string.Empty);
                GoldMoneyPrice.SetConstructionItems(itemsRequired, itemsInStorage >= itemsRequired, string.Empty);
            }

            else
            {
                // Zero required with the enough flag set to true clears any construction-item
                // requirement left from an earlier building.
                Price.SetConstructionItems(0, true, string.Empty);
                GoldMoneyPrice.SetConstructionItems(0, true, string.Empty);
            }

            Experience.Set( user.Experience.GetPoints( sceneObject, true ) );
        }

        /// <summary>
        /// Update info for timer
        /// </summary>
        public void UpdateTime( UserReadContext user, SceneObject sceneObject )
        {
            // Stays zero for a broken level without RepairSeconds, which shows as the instant
            // label.
            TimeSpan seconds = TimeSpan.Zero;
            if( sceneObject.BuildingInfo.Broken )
            {
                // Repair time comes from the current level, not the next one that Set prices.
                var buildingLevelInfo = sceneObject.Type.BuildingInfo.GetLevelInfo(sceneObject.Level);
                if (buildingLevelInfo.RepairSeconds.HasValue)
                {
                    seconds = TimeSpan.FromSeconds(buildingLevelInfo.RepairSeconds.Value);
                }
            }
            else
            {
                // Construction ticks come from the user's construction data rather than from the
                // type's level info, so they can differ from the configured time.
                seconds = TimeSpan.FromTicks(user.ConstructionData.GetConstructionTicks((INConstructible)sceneObject));
            }

            // A zero duration shows the localized "instantly" text; otherwise the full formatted
            // duration.
            ConstructionSeconds.Set( seconds == TimeSpan.Zero
                                     ? Localizer.Instance.Localize( "forms-formBuildingShop_buildingItemRenderer_instantly" )
                                     : DateFormatHelper.GetDateTimeString( seconds, DateFormatModes.Full ) );
        }
    }
}
