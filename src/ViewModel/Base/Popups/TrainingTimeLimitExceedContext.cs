using Assets.Model.Base;
using Assets.Model.Base.Common.Localization;
using Assets.Model.Base.Gameplay;
using Assets.Model.Base.Gameplay.Common.SceneObjects;
using Assets.Model.Base.Gameplay.Common.SceneObjectTypes;
using Assets.ViewModel.Base.Common.Contextes;
using Assets.ViewModel.Base.Common.Contextes.Core;

namespace Assets.ViewModel.Base.Popups
{
    /// <summary>
    /// Popup shown when a training time limit is exceeded; it names the building type from State
    /// and offers a second button only when an upgradable building of that type exists.
    /// </summary>
    public class TrainingTimeLimitExceedContext : PopupContextRefreshable<TrainingTimeLimitExceedContext.State>
    {
        #region Fields

        public readonly StringProperty Info = new StringProperty();

        public readonly BoolProperty ShowSecondButton = new BoolProperty();

        private UserRef<SceneObject> _targetBuilding;

        #endregion

        #region Constructors

        public TrainingTimeLimitExceedContext()
        {
        }

        #endregion

        #region Communication
        protected override void Set()
        {
        }

        protected override void Refresh(UserReadContext user)
        {
            SetTargetBuilding(user);
        }

        private void SetTargetBuilding(UserReadContext user)
        {
            // The info text is rebuilt on every refresh so it always follows the current State's
            // building type.
            Info.Set(Localizer.Instance.Localize("popups-trainingTimeLimitExceededPopup-trainingTimeLimitationInfo", CurrentState.BuildingType.Name));

            // Only the highest-level building of the type is considered; null means the player has
            // none.
            var building = user.Sector.GetBuildingWithMaxLevel(CurrentState.BuildingType.Id);
            // The second button targets a building below level 20; at 20 or above, or with no
            // building, _targetBuilding keeps whatever it held before.
            if (building != null && building.Level < 20)
            {
                _targetBuilding =
                    new UserRef<SceneObject>(user, building);
            }
            // Uses the same condition as the assignment above, so the button shows only when a
            // target was set on this refresh.
            ShowSecondButton.Set(building != null && building.Level < 20);
        }
        #endregion

        #region OnClick

        public void OnOkClick()
        {
            Close(true);
        }

        public void OnSubmit()
        {
        }

        public void ClosePopup()
        {
            Close(false);
        }
        #endregion

        #region OnStates

        #endregion

        #region Logic

        #region State

        public class State
        {
            public SceneObjectType BuildingType;

            public State()
            {
            }
        }
        #endregion

        #endregion
    }

}
