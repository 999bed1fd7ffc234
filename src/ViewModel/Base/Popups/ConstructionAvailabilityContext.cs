/*
 * View model for the popup opened on a building or technology while another object of its group is
 * already in progress. Refresh reads the target from State and looks up the object in progress:
 * the fastest-researching technology, or the building of the same group. If none is found, it
 * closes the popup; otherwise it fills the title, the disabled-worker offer and the boost button.
 * RefreshOnNormalized then keeps the countdown and boost info current. The click handlers read the
 * fields Refresh stored, namely the in-progress reference, _isFree, _isBuilding and the owned
 * boost count, so they rely on Refresh having run first.
 */
using System;
using Assets.Model.Base;
using Assets.Model.Base.Gameplay;
using Assets.ViewModel.Base.Common.Contextes;
using Assets.ViewModel.Base.Common.Contextes.Core;
using Assets.Model.Base.Common.Localization;
using Assets.Model.Base.Gameplay.Common.SceneObjects;
using Assets.Model.Base.Gameplay.Common.SceneObjectTypes;
using System.Linq;
using Assets.Model.Base.Gameplay.Users;
using Assets.Model.Base.Common.Misc;
using Assets.ViewModel.Base.Forms.Boost;
using Assets.Model.Base.Gameplay.Common;
using Assets.Model.Base.Gameplay.Items.Data;
using UnityEngine;
using Assets.Model.Base.Gameplay.Shop.Commands;
using Assets.Model.Base.Network.GameServer;
using Resources = Assets.Model.Base.Gameplay.Common.Resources;

namespace Assets.ViewModel.Base.Popups
{
    public class ConstructionAvailabilityContext : PopupContextRefreshable<ConstructionAvailabilityContext.State>
    {
        /// <summary>
        /// Set only by Refresh; RefreshOnNormalized and OnBoostClick return early while it is still
        /// null.
        /// </summary>
        private UserRef<SceneObject> _soInProgressRef;
        private Resources _boostCost;
        /// <summary>
        /// Owned TimeBoost item count. It stays null when Refresh stops for lack of a boost price,
        /// and OnBoostClick treats null differently from zero.
        /// </summary>
        private int? _boughtAccelerationBoostsCount;
        private bool _isBuilding;
        /// <summary>
        /// Written by SetBoostButtonInfo whenever a boost price exists.
        /// </summary>
        private bool _isFree;

        public readonly StringProperty LeftTime = new StringProperty();
        public readonly StringProperty Title = new StringProperty();
        public readonly StringProperty Reccomendation = new StringProperty();

        public readonly StringProperty BoostText = new StringProperty();
        public readonly StringProperty BoostCost = new StringProperty();
        public readonly StringProperty WorkerPrice = new StringProperty();
        public readonly IntProperty FreeBoost = new IntProperty();

        public readonly BoolProperty DisabledWorkerExistance = new BoolProperty();
        public readonly BoolProperty BoostCostVisibility = new BoolProperty();

        public class State
        {
            public UserRef<SceneObject> CurrentSceneObjectRef;
        }

        protected override void Set()
        {
            // A new State invalidates everything shown, so the next Refresh rebuilds it from the
            // new target.
            MarkAsDirty();
        }

        protected override void Subscribe(UserReadContext user)
        {
            // Turns on the RefreshOnNormalized updates that drive the LeftTime countdown.
            Subscriber.EnableOnNormalized();
        }

        protected override void Refresh(UserReadContext user)
        {
            if (CurrentState == null)
            {
                return;
            }

            if (CurrentState.CurrentSceneObjectRef.IsNull)
            {
                throw new Exception("UserRef for sceneObject wasn't set in BuildingConstructionPopup");
            }

            SceneObject so = CurrentState.CurrentSceneObjectRef.Get(user);
            SceneObject soInProgress = null;

            // Only technologies and buildings get a lookup; any other kind leaves soInProgress
            // null and the popup closes below.
            if (so.IsTechnology)
            {
                soInProgress = user.Buying.GetTheFastestResearchingTecnology();
            }
            else if (so.IsBuilding)
            {
                soInProgress = user.Sector.GetBuildingOfSameGroupInProgress(so.Type);
            }

            if (soInProgress == null || !soInProgress.ConstructionInfo.LeftTime.HasValue)
            {
                Debug.LogWarning("Tried to open ConstructionAvailabilityContext, but no sceneObject of same group in progress");
                ClosePopup();
                return;
            }

            // Kept as a reference so later ticks and clicks fetch the object again from a fresh
            // user context.
            _soInProgressRef = new UserRef<SceneObject>(user, soInProgress);
            _isBuilding = soInProgress.IsBuilding;

            SetTitleText(soInProgress);

            // Null unless the target is a functional building other than the extractor rig and a
            // disabled worker exists.
            WorkerInfo worker = GetDisabledWorker(user, so.Type);

            DisabledWorkerExistance.Set(worker != null);

            if (worker != null)
            {
                WorkerPrice.Set(worker.Price.GoldMoney);
            }

            SetRecommendationText(so, worker);


            _boostCost = user.Shop.GetInstantObjectBoostPrice(soInProgress);

            // Without an instant boost price, the boost button properties and visibility keep
            // whatever values they had.
            if (_boostCost == null)
            {
                return;
            }

            SetBoostButtonInfo(user, soInProgress);
            _boughtAccelerationBoostsCount = (int?) user.Items.GetItemsCount(ItemKindId.TimeBoost);

            // Visible only when no boost items are owned and the truncated gold price is non-zero:
            // owning 0 boosts at a price of 25 shows it, owning 2 hides it, and a price of 0.4
            // truncates to 0 and hides it.
            BoostCostVisibility.Set(_boughtAccelerationBoostsCount == 0 && _boughtAccelerationBoostsCount != null && (int)_boostCost.GoldMoney != 0);
        }

        protected override void RefreshOnNormalized(UserReadContext user)
        {
            // Nothing has been found yet, or Refresh has not run.
            if (_soInProgressRef.IsNull)
            {
                return;
            }

            SceneObject so = _soInProgressRef.Get(user);
            SceneObject soInCenterOfPopup = CurrentState.CurrentSceneObjectRef.Get(user);

            // Boost info comes from the object stored by Refresh, before the in-progress lookup is
            // repeated below.
            SetBoostButtonInfo(user, so);

            // The lookup is repeated because the fastest-researching technology can change between
            // ticks; the countdown follows the current one.
            if (soInCenterOfPopup.IsTechnology)
            {
                so = user.Buying.GetTheFastestResearchingTecnology();

            }
            else if (soInCenterOfPopup.IsBuilding)
            {
                so = user.Sector.GetBuildingOfSameGroupInProgress(soInCenterOfPopup.Type);
            }

            if (so == null || so.ConstructionInfo == null || !so.ConstructionInfo.LeftTime.HasValue)
            {
                // Nothing is left in progress, so a full Refresh runs; it closes the popup or
                // switches to a newly found object.
                MarkAsDirty();
                return;
            }

            string timeString = DateFormatHelper.GetDateTimeString(so.ConstructionInfo.LeftTime.Value, DateFormatModes.Full, false, false, false);
            LeftTime.Set(timeString);
        }

        private void SetBoostButtonInfo(UserReadContext user, SceneObject so)
        {
            Resources boostCost = user.Shop.GetInstantObjectBoostPrice(so);

            if (boostCost == null)
            {
                return;
            }

            // An epsilon comparison counts rounding leftovers near zero as free.
            _isFree = boostCost.GoldMoney <= Constants.DoubleEpsilon;

            // Exposed as 1 for free and 0 for paid.
            FreeBoost.Set(Convert.ToInt32(_isFree));
            // "F0" rounds to a whole number, so 12.6 shows as "13".
            BoostCost.Set(boostCost.GoldMoney.ToString("F0"));
            BoostText.SetLocalizedValue(_isFree ? "forms-techInfo-freeBoost" : "forms-techInfo-boost");
        }

        private WorkerInfo GetDisabledWorker(UserReadContext user, SceneObjectType sot)
        {
            // A building with no BuildingInfo passes this check; only a present BuildingInfo
            // marked non-functional excludes it.
            if (!sot.IsBuilding || (sot.BuildingInfo != null && !sot.BuildingInfo.IsFunctional) || sot.Id == BuildingTypeId.BuildingIdExtractorRig)
            {
                return null;
            }

            return GetWorkerInfo(user);
          

        }

        private WorkerInfo GetWorkerInfo(UserReadContext user)
        {
            // Returns the first disabled worker in list order, or null.
            return user.Workers.Workers.FirstOrDefault(worker => worker.State == WorkerState.Disabled);
        }

        private void SetTitleText(SceneObject so)
        {
            string localID = string.Empty;

            if (so.IsBuilding)
            {
                // Buildings get the construction title when not yet built, or at level 1 with a
                // local storage; otherwise they get the upgrade title. Technologies use level 0
                // for construction.
                localID = !so.IsBuilt || (so.Level == 1 && so.BuildingInfo.LocalStorage != null)
                    ? "popups-buildingConstruction-ObjectsOfSameGroupInProgress-buildingConstruction"
                    : "popups-buildingConstruction-ObjectsOfSameGroupInProgress-buildingUpgrade";
            }
            else if (so.IsTechnology)
            {
                localID = so.Level == 0 ? "popups-buildingConstruction-ObjectsOfSameGroupInProgress-technologyConstruction" : "popups-buildingConstruction-ObjectsOfSameGroupInProgress-technologyUpgrade";
            }

            // In NGUI color tags "[-]" pops the title color around the name and "[FFF0CA]" pushes
            // it back, so only the type name shows in the outer color.
            string name = string.Format("[-]{0}[FFF0CA]", so.Type.Name);
            string text = Localizer.Instance.Localize(localID, name);
            Title.Set(string.Format("[FFF0CA]{0}[-]", text));
        }

        private void SetRecommendationText(SceneObject so, WorkerInfo worker)
        {
            string localID = string.Empty;
            if (so.IsBuilding)
            {
                localID = worker != null ? "popups-buildingConstruction-accelerateOrBuyWorker" : "popups-buildingConstruction-accelerate";
            }
            else if (so.IsTechnology)
            {
                localID = "popups-buildingConstruction-accelerateTechnology";
            }

            Reccomendation.Set(Localizer.Instance.Localize(localID));
        }

        public void ClosePopup()
        {
            Close(false);
        }

        public void OnBuyWorker()
        {
            WorkerInfo constructionWorker;

            // The popup closes first, whatever the outcome of the purchase flow.
            ClosePopup();

            using (UserReadContext user = AppModel.ReadUser())
            {
                constructionWorker = GetWorkerInfo(user);
            }

            if (constructionWorker == null)
            {
                return;
            }

            if (constructionWorker.Price == null)
            {
                return;
            }

            // The flow continues to the confirmation only when the helper returns true.
            bool dialogExist = MiniBankHelper.CheckAndShowMissingCrystalsPopup(constructionWorker.Price);

            if (!dialogExist)
            {
                return;
            }

            // The price is truncated to an int for the message.
            string message = Localizer.Instance.Localize("forms-buildingShop-workers_buyAlert", constructionWorker.Price == null ? 0 : (int)constructionWorker.Price.GoldMoney);

            AppViewModel.Dialogs.OpenMessageBox(message, DialogResult.Yes | DialogResult.No, true, (result) =>
            {
                if (result == DialogResult.Yes)
                {
                    // The purchase runs only on an explicit Yes.
                    new BuyConstructionWorkerCmd().Execute();
                }
            });
        }

        public void OnBoostClick()
        {
            if (_soInProgressRef.IsNull)
            {
                return;
            }

            SceneObject soInProgress;
            using (UserReadContext user = AppModel.ReadUser())
            {
                soInProgress = _soInProgressRef.Get(user);
            }

            // Buys directly when the boost is free or no boost items are owned. Otherwise,
            // including when the count stayed null, it opens the boost popup for the object.
            if (_isFree || (_boughtAccelerationBoostsCount != null && _boughtAccelerationBoostsCount == 0))
            {
                // The boost type follows _isBuilding, which Refresh recorded.
                BoostTypeId boostType = _isBuilding ? BoostTypeId.AccelerationBoost : BoostTypeId.AccelerationBoostForTechnology;

                new BuyBoostTdrCmd(boostType, soInProgress)
                    .BlockUi()
                    .IfStarting(cmd => ClosePopup())
                    .Execute();
            }
            else
            {
                ClosePopup();
                AppViewModel.OverlayForms.Open(PopupType.BoostPopup, new BoostContext.State(soInProgress));
            }
        }
    }
}
