/*
 * Describes one worker slot in the worker popup, which is either free or busy with the scene
 * object passed in. The constructor sets the free flag from whether a model object was given. The
 * refresh overrides look up the object the worker is upgrading through ObjectFinder and fill in
 * its name and next level. They mark the slot free again once no such object is found. IsFreeBoost
 * tells the view whether finishing the work instantly costs no gold.
 */
#region

using System;
using Assets.Model.Base.Gameplay;
using Assets.Model.Base.Gameplay.Common.SceneObjects;
using Assets.Model.Base.Gameplay.Common.SceneObjectTypes;
using Assets.Model.Base.Gameplay.Static;
using Assets.ViewModel.Base.Common.Contextes.Core;
using Assets.ViewModel.Base.Controls.MainScene.ActionPanel;
using Assets.ViewModel.Base.Controls.MainScene.Map;

#endregion

namespace Assets.ViewModel.Base.Controls.BuyWorkerPopup
{
    class WorkerConstructionContext : ActionProgressSceneObjectContext
    {
        #region Constants and Fields

        public readonly BoolProperty IsWorkerFree = new BoolProperty(false);
        public readonly BoolProperty IsFreeBoost = new BoolProperty();

        public readonly StringProperty ObjectLevel = new StringProperty();
        public readonly StringProperty ObjectName = new StringProperty();

        public Action UseWorkerAction;

        #endregion

        #region Constructor

        /// <summary>
        /// A null refToModel means the worker has no job, so the slot starts out free.
        /// </summary>
        public WorkerConstructionContext(SceneObject refToModel, UserReadContext user)
            : base(refToModel, user)
        {
            if (refToModel == null)
            {
                IsWorkerFree.Set(true);
            }
            else
            {
                IsWorkerFree.Set(false);
            }
        }

        #endregion

        #region Methods

        protected override void RefreshStaticInfo(UserReadContext user)
        {
            base.RefreshStaticInfo(user);
            var upgradingObject = ObjectFinder.GetCorrespondingObject(user);
            if (upgradingObject == null)
            {
                return;
            }
            var objectType = StaticData.GetObjectType(upgradingObject.TypeId);
            ObjectName.Set(objectType.Name + ":");
            // Shows the level being reached, one above the current one. For example, a level 3
            // object displays the localized level label followed by 4.
            ObjectLevel.Set(Localization.Get("controls-common-requirements-buyRequirementsControl_level") +
                            (upgradingObject.Level + 1));
        }


        protected override void RefreshOnNormalized(UserReadContext user)
        {
            base.RefreshOnNormalized(user);
            var upgradingObject = ObjectFinder.GetCorrespondingObject(user);
            // With no corresponding object the worker counts as idle. The slot is flipped to free
            // and the boost price is not queried.
            if (upgradingObject == null)
            {
                IsWorkerFree.Set(true);
                return;
            }
            var priceBoostTimer = user.Shop.GetInstantObjectBoostPrice(upgradingObject);
            // A gold price of zero for the instant boost sets IsFreeBoost to true.
            IsFreeBoost.Set(priceBoostTimer.GoldMoney.Equals(0));
        }


        /// <summary>
        /// Forwards to whatever callback the owner put in UseWorkerAction, and does nothing when
        /// none is assigned.
        /// </summary>
        protected void OnUseWorker()
        {
            if (UseWorkerAction != null)
            {
                UseWorkerAction();
            }
        }

        #endregion
    }
}
