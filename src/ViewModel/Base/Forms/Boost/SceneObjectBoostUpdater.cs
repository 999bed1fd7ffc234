/*
 * Drives the boost popup for a scene object under construction, either a building or a technology.
 * The constructor sets up a SceneObjectFinder and picks the instant building or instant technology
 * boost from the object's type. Subscribe hooks the matching finish or change event, filtered to
 * this object, plus buying updates. Updates fill the type name, levels and flags, then feed
 * progress and left time from a ConstructionViewModelInfo built over the object's
 * ConstructionInfo. When the object is gone or no longer in progress, the previous form is
 * reopened.
 */
using Assets.Model.Base.Common.Misc;
using Assets.Model.Base.Gameplay;
using Assets.Model.Base.Gameplay.Common;
using Assets.Model.Base.Gameplay.Common.SceneObjects;
using Assets.Model.Base.Gameplay.Items.Data;
using Assets.Model.Base.Gameplay.Shop.Commands;
using Assets.Model.Base.Gameplay.Static;
using Assets.ViewModel.Base.Common.Contextes;


namespace Assets.ViewModel.Base.Forms.Boost
{
    public class SceneObjectBoostUpdater : BoostUpdater<SceneObject>
    {
        public SceneObjectBoostUpdater(BoostContext context, SceneObject modelRef, RefreshableContextSubscriber subscriber) 
            : base(context, modelRef, subscriber)
        {
            ObjectFinder = new SceneObjectFinder();
            ObjectFinder.SetObject(modelRef);

            if (modelRef != null)
            {
                // Any type that is not a building maps to InstantTechnology, not only
                // technologies.
                BoostType = modelRef.Type.IsBuilding ? BoostTypeId.InstantBuilding : BoostTypeId.InstantTechnology;
            }
        }

        public override void Subscribe(UserReadContext user)
        {
            // This is captured in a local, so the event filters compare against the object as it
            // was at subscription time and do not re-read ModelRef on each event.
            var so = ModelRef;

            switch (BoostType)
            {
                case BoostTypeId.InstantBuilding:
                    Subscriber.Enable(user.Sector.OnBuildingFinished, o => (so != null && o == so));
                    break;
                case BoostTypeId.InstantTechnology:
                    Subscriber.Enable(user.Technologies.OnChanged, o => (so != null && o == so));
                    break;
            }
            Subscriber.Enable(user.Buying.OnBuyingUpdated);
        }

        protected override void UpdateSpecificProperties(UserReadContext user)
        {
            SceneObject sceneObject = ModelRef;
            if (sceneObject == null)
            {
                return;
            }

            Context.ObjectTypeName.Set(StaticData.GetObjectType(sceneObject.TypeId).Name);
            // NextLevel is shown as the current step out of MaxLevel.
            Context.CurrentImprovement.Set(sceneObject.NextLevel);
            Context.TotalImprovements.Set(sceneObject.MaxLevel);
            Context.FreeBoostComing.Set(true);
            Context.IsOrder.Set(true);

            var constructionInfo = GetConstructionInfo(user);
            if (constructionInfo == null)
            {
                return;
            }
            // Both values come from the copied construction info's getters and may be null when
            // that info has no times.
            UpdateStartValueAndLeftTime(
                constructionInfo.GetProgress(user),
                constructionInfo.GetLeftTime(user));
        }

        public override void ExecuteCmdIfNeeded()
        {
            SceneObject building = ModelRef;
            if (building == null)
            {
                return;
            }
            // The boost is bought for this scene object with the boost type chosen in the
            // constructor.
            new BuyBoostTdrCmd(BoostType, ModelRef).Execute();
        }

        public override Resources GetBoostCost(UserReadContext user)
        {
            return user.Shop.GetInstantObjectBoostPrice(ModelRef);
        }

        protected override bool CheckProgressAndOpenPreviousIfNeeded(UserReadContext user)
        {
            var so = ModelRef;
            // Returning false after reopening the previous form tells the caller to stop. This
            // happens when the object has disappeared or is no longer in progress.
            if (so == null || !so.InProgress)
            {
                AppViewModel.Forms.OpenPrevious();
                return false;
            }

            return true;
        }

        protected override ConstructionViewModelInfo GetConstructionInfo(UserReadContext user)
        {
            var so = ModelRef;
            if (so == null)
            {
                return null;
            }

            // Level, times and InstantFinish are copied from the object's ConstructionInfo, and a
            // null ConstructionInfo yields default fields.
            var info = new ConstructionViewModelInfo(ModelRef.ConstructionInfo);
            return info;
        }

        protected override BoostItemContext CreateBoostItemContext(
            UserReadContext user, ItemType itemType, int count, BoostTypeId boostTypeId, Resources price)
        {
            return new SceneObjectBoostItemContext(user, itemType, count, boostTypeId, price, ModelRef);
        }
    }
}
