/*
 * Form view model for the technology screen. It hosts the tech tree context and shows which
 * technology is being researched, with its time left. Initialize sets the title and empty state.
 * Refresh and every normalized tick call FillCurrentTechProgress, which reads the user's
 * researching technology.
 */
using Assets.Model.Base;
using Assets.Model.Base.Common.Localization;
using Assets.Model.Base.Common.Misc;
using Assets.Model.Base.Gameplay;
using Assets.Model.Base.Gameplay.Static;
using Assets.ViewModel.Base.Common.Contextes.Core;
using System;
using Assets.ViewModel.Base.Common.Contextes;

namespace Assets.ViewModel.Forms.ScientificCenter
{
    public class TechnologyFormContextTdr : FormContext<TechnologyFormContextTdr.State>
    {
        public class State
        {
        }

        public readonly TechTreeContextTdr TechTree = new TechTreeContextTdr();
        public readonly BoolProperty IsSomeTechInProgress = new BoolProperty();
        public readonly StringProperty CurrentTechName = new StringProperty();
        public readonly StringProperty TimeLeft = new StringProperty();

        protected override void OnEnabled()
        {
            // The tree scrolls to the top only when the form opens without a State.
            TechTree.IsScrollTop.Set(CurrentState == null);
        }

        protected override void OnDisabled()
        {
  
        }

        protected override void Initialize(UserReadContext user)
        {
            TitleText.SetLocalizedValue("forms-formHelp_tech_header");
            CheckEmptyState();

            if (!AppModel.IsActive)
            {
                // When the model is inactive, the context is marked dirty again so another refresh
                // is queued.
                MarkAsDirty();
            }
        }

        protected override void Refresh(UserReadContext user)
        {
            // The static-data check applies only while the model is active.
            if (AppModel.IsActive && StaticData.Current == null)
            {
                throw new InvalidOperationException("Cannot init ScientificCenter without StaticData");
            }

            FillCurrentTechProgress(user);
        }

        protected override void Subscribe(UserReadContext user)
        {
            Subscriber.EnableOnNormalized(user);
        }

        protected override void RefreshOnNormalized(UserReadContext user)
        {
            FillCurrentTechProgress(user);
        }

        private void FillCurrentTechProgress(UserReadContext user)
        {
            var currentTechObject = user.Technologies.ResearchingTechnology;
            IsSomeTechInProgress.Set(null != currentTechObject);

            // With nothing being researched, only the flag changes; the name and time text keep
            // their last values.
            if (currentTechObject != null)
            {
                CurrentTechName.Set(currentTechObject.Type.Name);
                // A missing left time is shown as a zero span.
                var timeLeft = currentTechObject.ConstructionInfo.LeftTime != null ? currentTechObject.ConstructionInfo.LeftTime.Value : new TimeSpan(0);
                TimeLeft.Set(DateFormatHelper.GetDateTimeString(timeLeft, DateFormatModes.Full, false, false, false));
            }
        }
    }
}
