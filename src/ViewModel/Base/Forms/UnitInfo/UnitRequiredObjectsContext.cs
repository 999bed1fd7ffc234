/*
 * Fills the purchase-requirements part of a unit info dialog from the user's buying data. Set is
 * the entry point: it reads the missing objects for the type, then branches on where the unit
 * comes from, and hands level- or limit-gated cases to CheckPurchaseAbility. Both methods write
 * the same shared state (RequiredItems, Level, ShowRequired and _mode), so the final Mode is
 * whichever of them wrote last. In the Default branch with missing objects, Set overwrites what
 * CheckPurchaseAbility chose.
 */
using Assets.Model.Base.Gameplay;
using Assets.Model.Base.Gameplay.Common.SceneObjectTypes;
using Assets.Model.Base.Gameplay.Common.SceneObjectTypes.Info;
using Assets.Model.Base.Gameplay.Troops;
using Assets.Model.Base.Gameplay.Units;
using Assets.Model.Base.Gameplay.Users.Data;
using Assets.ViewModel.Base.Common.Contextes;
using Assets.ViewModel.Base.Common.Contextes.Core;
using Assets.ViewModel.Base.Controls;
using System.Collections.Generic;
using System.Linq;
using Assets.Model.Base.Common.Localization;
using Assets.Model.Base.Gameplay.Static;

namespace Assets.ViewModel.Base.Forms.UnitInfo
{
    /**
     * Dialog body which contains missing objects and purchase limits for the selected unit
     */
    public class UnitRequiredObjectsContext : SimpleContext
    {
        /// <summary>
        /// Has no setter; it changes only inside Set and CheckPurchaseAbility.
        /// </summary>
        private UnitInfoContext.UnitInfoFormMode _mode;
        /// <summary>
        /// Holds missing objects first, optionally followed by one level item that
        /// CheckPurchaseAbility appends.
        /// </summary>
        public readonly Collection<RelatedObjItemContext> RequiredItems = new Collection<RelatedObjItemContext>();
        /// <summary>
        /// Holds either the not-enough-level text followed by the required level, or the
        /// daily-limit text.
        /// </summary>
        public readonly StringProperty Level = new StringProperty();
        public readonly BoolProperty ShowRequired = new BoolProperty();

        public UnitInfoContext.UnitInfoFormMode Mode
        {
            get { return _mode; }
        }

        public void Set(
            UserReadContext user,
            SceneObjectType type,
            UnitWrapperReadOnly.UnitSource source,
            bool strategist
        )
        {
            // Empties the list first so each call rebuilds it; later steps only add to it.
            RequiredItems.Set(null);

            Buyable buyable = user.Buying.GetBuyingObject(type).Buyable;

            // A null MissingObjects becomes an empty list, so the Count checks and the
            // UpgradableUnit branch never see null.
            var missingObjects = (buyable.MissingObjects == null)
                                         ? new List<RequiredObject>()
                                         : user.Buying.GetBuyingObject(type).Buyable.MissingObjects.ToList();

            switch (source)
            {
                case UnitWrapperReadOnly.UnitSource.Default:
                {
                    if (missingObjects.Count != 0)
                    {
                        RequiredItems.Set(missingObjects, obj =>
                        {
                            var item = new RelatedObjItemContext();
                            item.Set(obj, false);
                            return item;
                        });

                        // Only the first level info is read. A null entry or an unset
                        // RequiredUserLevel counts as level 0, which every user level from 0 up
                        // meets.
                        SaleableLevelInfo saleableLevelInfo = type.SaleableInfo.LevelInfos[0];

                        int requiredUserLevel = (saleableLevelInfo == null || !saleableLevelInfo.RequiredUserLevel.HasValue)
                                                  ? 0
                                                  : saleableLevelInfo.RequiredUserLevel.Value;

                        // Passing count 0 and limit 1 makes the daily-limit branch unreachable
                        // here, so only the level gate applies.
                        CheckPurchaseAbility(user.Experience.Level, 0, requiredUserLevel, 1);
                        // Assigned after the call, so the mode ends as SomeMissing and the list
                        // stays visible even when the level check passed.
                        _mode = UnitInfoContext.UnitInfoFormMode.SomeMissing;
                        ShowRequired.Set(true);
                    }
                    else
                    {
                        ShowRequired.Set(false);

                        // With nothing missing, the four special forces infantry types still go
                        // through the level gate, while every other type can be bought at once.
                        if (type.Id == (int)TroopsTypeId.SpecialForcesInfantryUnit1 ||
                            type.Id == (int)TroopsTypeId.SpecialForcesInfantryUnit2 ||
                            type.Id == (int)TroopsTypeId.SpecialForcesInfantryUnit3 ||
                            type.Id == (int)TroopsTypeId.SpecialForcesInfantryUnit4)
                        {
                            SaleableLevelInfo saleableLevelInfo = type.SaleableInfo.LevelInfos[0];

                            int requiredUserLevel = (saleableLevelInfo == null || !saleableLevelInfo.RequiredUserLevel.HasValue)
                                                      ? 0
                                                      : saleableLevelInfo.RequiredUserLevel.Value;

                            CheckPurchaseAbility(user.Experience.Level, 0, requiredUserLevel, 1);
                        }
                        else
                        {
                            _mode = UnitInfoContext.UnitInfoFormMode.CanBuy;
                        }
                    }

                    break;
                }

                case UnitWrapperReadOnly.UnitSource.BlackMarket:
                    ShowRequired.Set(false);

                    // Strategists are checked against the strategy-troops counter, minimal level
                    // and daily limit, and others against the regular troops ones; a count of 3
                    // against a limit of 3 yields DayPurchaseLimitReached.
                    if (strategist)

                        CheckPurchaseAbility(
                            user.Experience.Level,
                            user.BlackMarket.StrategyTroopsPurchasesCount,
                            StaticData.Current.BlackMarketData.StrategyTroopsMinimalUserLevel,
                            StaticData.Current.BlackMarketData.StrategyTroopsPurchasesDailyLimit
                        );
                    else
                        CheckPurchaseAbility(
                            user.Experience.Level,
                            user.BlackMarket.TroopsPurchasesCount,
                            StaticData.Current.BlackMarketData.TroopsMinimalUserLevel,
                            StaticData.Current.BlackMarketData.TroopsPurchasesDailyLimit
                        );

                    break;

                case UnitWrapperReadOnly.UnitSource.Mutation:
                    ShowRequired.Set(false);
                    _mode = UnitInfoContext.UnitInfoFormMode.CanBuy;
                    break;

                // No mode is assigned here, so Mode keeps whatever an earlier Set left.
                case UnitWrapperReadOnly.UnitSource.NonBuyingSource:
                    ShowRequired.Set(false);
                    break;

                case UnitWrapperReadOnly.UnitSource.UpgradableUnit:
                    // Lists missing objects without any level or limit check; the list is shown
                    // only when it has entries, and Mode is left as before.
                    RequiredItems.Set(missingObjects, obj =>
                    {
                        var item = new RelatedObjItemContext();
                        item.Set(obj, false);
                        return item;
                    });
                    ShowRequired.Set(RequiredItems.Count > 0);
                    break;
            }
        }

        /// <summary>
        /// The level gate comes before the limit. At userLevel 5 against buyingLevel 10, the result
        /// is SomeMissing plus a level item for 10, whatever the counts. At level 12, count 0 under
        /// limit 1 gives CanBuy, and count 1 against limit 1 gives DayPurchaseLimitReached.
        /// </summary>
        private void CheckPurchaseAbility(int userLevel, int currentPurchaseCount, int buyingLevel, int purchaseLimit)
        {
            if (userLevel < buyingLevel)
            {
                Level.Set(string.Format("{0} {1}", Localizer.Instance.Localize("forms-unitInfo-notEboughLevelForStrategistPurchase"), buyingLevel));
                _mode = UnitInfoContext.UnitInfoFormMode.SomeMissing;
                ShowRequired.Set(true);

                // Copies the current items so the level item is appended after any missing objects
                // already listed instead of replacing them.
                var objects = RequiredItems == null ?
                    new List<RelatedObjItemContext>() : RequiredItems.ToList();

                var levelItem = new RelatedObjItemContext();

                levelItem.Set(buyingLevel);
                objects.Add(levelItem);

                RequiredItems.Set(objects);
            }
            else if (currentPurchaseCount < purchaseLimit)
            {
                _mode = UnitInfoContext.UnitInfoFormMode.CanBuy;
            }
            else
            {
                Level.Set(Localizer.Instance.Localize("forms-unitInfo-dailyPurchaseLimitReached"));
                _mode = UnitInfoContext.UnitInfoFormMode.DayPurchaseLimitReached;
            }
        }
    }
}
