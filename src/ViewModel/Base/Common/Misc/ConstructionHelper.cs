/*
 * Decides how construction and upgrade controls for a scene object behave. RefreshState reduces an
 * object's construction info, type flags and the shop's cancel timer to one State value.
 * CheckConstructionAvailability turns the object's buy status into either a go-ahead or a warning
 * dialog or popup. The private handlers behind that check read user data in short ReadUser scopes,
 * open the dialog or bank popup, and report false so the caller does not proceed.
 */
using System;
using System.Collections.Generic;
using Assets.Model.Base;
using Assets.Model.Base.Common.Localization;
using Assets.Model.Base.Common.Misc;
using Assets.Model.Base.Gameplay;
using Assets.Model.Base.Gameplay.Common;
using Assets.Model.Base.Gameplay.Common.SceneObjects;
using Assets.Model.Base.Gameplay.Common.SceneObjectTypes;
using Assets.Model.Base.Gameplay.Common.SceneObjectTypes.Info;
using Assets.Model.Base.Gameplay.Items.Data;
using Assets.Model.Base.Gameplay.Triggers;
using Assets.Model.Base.Gameplay.Users.Data;
using Assets.Model.Base.Gameplay.Users.Notes;
using Assets.ViewModel.Base.Forms.Depository;
using Assets.ViewModel.Base.Popups;

namespace Assets.ViewModel.Base.Common.Misc
{
    public class ConstructionHelper
    {
        /// <summary>
        /// Produced by RefreshState; Idle covers every object not counted as in construction,
        /// including ones whose next level builds instantly.
        /// </summary>
        public enum State
        {
            Idle,
            InProgressCancelable,
            InProgressNonCancelable,
            InProgressNonCancelableNonBoostable
        }

        /// <summary>
        /// Only isInConstruction, canBeBoosted and canBeCanceled pick the state, and a broken
        /// object loses both cancel and boost. Example: an in-progress, non-broken object whose
        /// type forbids boosting becomes InProgressNonCancelableNonBoostable even when cancelling
        /// would be allowed.
        /// </summary>
        public static void RefreshState(UserReadContext user, SceneObject sceneObject, out State _state)
        {
            // An object counts as constructing only while its ConstructionInfo is starting or in
            // progress. Defensive buildings count even when their next level takes zero seconds,
            // while any other object with a zero-second next level stays Idle.
            var isInConstruction = sceneObject.ConstructionInfo != null &&
                                   (sceneObject.ConstructionInfo.IsStartingProgress || sceneObject.ConstructionInfo.IsInProgress) &&
                                   (sceneObject.Type.IsBuilding && sceneObject.Type.BuildingInfo.IsDefensive || !IsObjectConstructionInstant(sceneObject));

            // Broken only matters for objects already in construction, and it blocks both
            // cancelling and boosting below.
            var isBroken = isInConstruction && sceneObject.IsBuilding && sceneObject.BuildingInfo.Broken;

            var isBuildingAndNotDefendersTower = !sceneObject.Type.IsBuilding || !sceneObject.Type.BuildingInfo.CancelIsNotAllowed;

            // The shop's cancel timer is queried only for non-broken objects whose type allows
            // cancelling. A null time left means no cancel, and the object must also be built.
            var canBeCanceled = false;
            if (!isBroken && isBuildingAndNotDefendersTower)
            {
                var leftSeconds = user.Shop.GetCancelTimeLeftSeconds(sceneObject);
                canBeCanceled = isInConstruction && leftSeconds != null && sceneObject.IsBuilt;
            }

            var canBeBoosted = !sceneObject.Type.IsBuilding ||
                                    sceneObject.Type.IsBuilding && !sceneObject.Type.BuildingInfo.BoostIsNotAllowed;
            canBeBoosted = canBeBoosted && !isBroken;

            _state = State.Idle;
            if (isInConstruction)
            {
                // Losing boost wins over cancel, so a non-boostable construction never reports a
                // cancelable state.
                if (!canBeBoosted)
                {
                    _state = State.InProgressNonCancelableNonBoostable;
                }
                else
                {
                    _state = canBeCanceled
                                 ? State.InProgressCancelable
                                 : State.InProgressNonCancelable;
                }
            }
        }

        /// <summary>
        /// Returns false when NextLevel is negative or when there is no level info for it, so only
        /// an explicit zero ConstructionSeconds counts as instant. Example: NextLevel 3 with 0
        /// seconds gives true, while NextLevel -1 gives false.
        /// </summary>
        public static bool IsObjectConstructionInstant(SceneObject so)
        {
            if (so.NextLevel < 0)
            {
                return false;
            }

            var li = so.Type.SaleableInfo == null ? null : so.Type.SaleableInfo.GetLevelInfo<SaleableLevelInfo>(so.NextLevel);
            return li != null && li.ConstructionSeconds == 0;
        }

        /// <summary>
        /// Returns true only for statuses the switch does not handle, and every handled status ends
        /// in false. isInstantBuy switches the status, and downstream the price and missing lists,
        /// to the instant-buy variants; the resource popup may later call onProblemSolved.
        /// </summary>
        public static bool CheckConstructionAvailability(SceneObject so, Action<Resources, Resources> onProblemSolved, bool isInstantBuy = false)
        {
            var buyableStatus = isInstantBuy ? so.InstantBuyable.Status : so.Buyable.Status;
            switch (buyableStatus)
            {
                case BuyableStatus.RequiredObjectsMissing:
                    {
                        AppViewModel.Dialogs.OpenMessageBox(Localizer.Instance.Localize("controls-upgradeObjectControll-warning-MissingRequiredObject"),
                                                            DialogResult.Ok);
                        return false;
                    }
                case BuyableStatus.ObjectBuyAtOneTimeLimitReached:
                    {
                        // Technologies get the researcher-limit dialog, whose handler also returns
                        // false; other objects return false with no dialog.
                        return so.IsTechnology && OnTechnologyRequiredObjectsMissing();
                    }
                case BuyableStatus.LowUserLevel:
                    {
                        AppViewModel.Dialogs.OpenMessageBox(Localizer.Instance.Localize("controls-upgradeObjectControll-warning-LowUserLevel"),
                                                            DialogResult.Ok);
                        return false;
                    }
                case BuyableStatus.ExistingObjectsOfSameTypeShouldHaveMaxLevel:
                    {
                        AppViewModel.Dialogs.OpenMessageBox(Localizer.Instance.Localize("controls-upgradeObjectControll-warning-ExistingObjectsOfSameTypeShouldHaveMaxLevel"),
                                                            DialogResult.Ok);
                        return false;
                    }
                case BuyableStatus.NotEnoughResources:
                    {
                        return OnNotEnoughResources(so, onProblemSolved, isInstantBuy);
                    }
            }

            return true;
        }

        /// <summary>
        /// Level 0 means not upgraded unless local storage is involved; for local storage, a
        /// level above 0 counts.
        /// </summary>
        public static bool IsNowBeingUpgraded(SceneObject sceneObject, UserReadContext user)
        {
            // Example: Level -1 counts as upgrading for an ordinary object but not for local
            // storage, while Level 2 counts for both.
            bool isLocalStorage = user.Construction.CheckLocalStorage(sceneObject);
            return (sceneObject.Level != 0 && !isLocalStorage)
                   || (sceneObject.Level > 0
                       && isLocalStorage);
        }

        #region Private Methods

        /// <summary>
        /// Does nothing when there is no note for the current user. Otherwise it reads the
        /// researching technologies and the additional-researcher item in one read scope, and shows
        /// a dialog only if something is being researched.
        /// </summary>
        private static bool OnTechnologyRequiredObjectsMissing()
        {
            var userNote = AppModel.UserNotes[AppModel.UserId];
            if (userNote == null)
            {
                return false;
            }

            List<SceneObject> res;
            bool isAdditionalResearcherAvailable = false;
            using (var user = AppModel.ReadUser())
            {
                res = user.Technologies.ResearchingTechnologies;
                isAdditionalResearcherAvailable = user.Items.HasItemWithEffect(ItemEffectTypeId.AdditionalResearcher);
            }

            if (res != null && res.Count > 0)
            {
                // The depository button is offered only for exactly one active research with the
                // additional-researcher item available. Two or more researches get the maximum
                // message and only OK.
                var buttons = res.Count == 1 && isAdditionalResearcherAvailable ? DialogResult.Ok | DialogResult.GoToDepository : DialogResult.Ok;
                string key = string.Empty;
                if (res.Count == 1)
                {
                    key = isAdditionalResearcherAvailable
                                                            ? "form–formTechnologyInfo_alertResearchersLimitReached_goToDepository"
                                                            : "form–formTechnologyInfo_alertResearchersLimitReached_getItem";
                }
                else
                {
                    key = "form–formTechnologyInfo_alertResearchersLimitReached_maximum";
                }

                AppViewModel.Dialogs.OpenMessageBox(Localizer.Instance.Localize(key),
                                                    buttons,
                                                    true,
                                                    result =>
                                                    {
                                                        if (result == DialogResult.GoToDepository)
                                                        {
                                                            AppViewModel.Forms.Open(FormType.DepositoryForm, new DepositoryContext.State { TabToOpen = DepositoryContext.Tab.Others });
                                                        }
                                                    });

                // The boost-research trigger event is pushed right after the dialog opens, not
                // after the user answers it.
                AppModel.Triggers.PushEvent(ClientTriggerEventType.BoostResearch);
            }
            return false;
        }

        /// <summary>
        /// The price is read for the object's next level, and a null price returns with no popup.
        /// Popups go by priority: missing items first, then any gold price through the crystals
        /// popup, and otherwise the resource popup, the only branch handed onProblemSolved.
        /// </summary>
        private static bool OnNotEnoughResources(SceneObject so, Action<Resources, Resources> onProblemSolved, bool isInstantBuy = false)
        {
            var missingResources = isInstantBuy ? so.InstantBuyable.MissingResources : so.Buyable.MissingResources;
            var missingItems = isInstantBuy ? so.InstantBuyable.MissingItems : so.Buyable.MissingItems;

            Resources upgradeRes;
            using (var user = AppModel.ReadUser())
            {
                upgradeRes = isInstantBuy ? user.Shop.GetInstantPrice(so.Type, so.NextLevel) : user.Shop.GetPrice(so.Type, so.NextLevel);
            }

            if (upgradeRes == null)
            {
                return false;
            }

            if (missingItems != null && missingItems.Count > 0)
            {
                var type = so.IsTechnology ? ItemTypeId.TechResearchItem : ItemTypeId.ConstractionItem;
                // The missing-items list is indexed by item type id, so it must have an entry at
                // the TechResearchItem or ConstractionItem index.
                MiniBankHelper.ShowMissingItemsPopup(missingItems[(int)type], type);
            }
            else if (upgradeRes.GoldMoney > 0d)
            {
                MiniBankHelper.CheckAndShowMissingCrystalsPopup(upgradeRes);
            }
            else
            {
                // A null missing-resources value becomes an empty Resources, so the popup always
                // gets an instance.
                MiniBankHelper.ShowMissingResourcesPopup(missingResources ?? new Resources(), onProblemSolved);
            }
            return false;
        }

        #endregion
    }
}
