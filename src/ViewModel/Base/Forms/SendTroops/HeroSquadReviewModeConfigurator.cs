/*
 * Configuration for viewing a hero squad: sector troops only, with no action button, slider or
 * checkboxes, and UseHeroSquad is true.
 */
namespace Assets.ViewModel.Base.Forms.SendTroops {
    public class HeroSquadReviewModeConfigurator : BaseSTModeConfigurator {
        public HeroSquadReviewModeConfigurator() {
            _modeType = ModeType.HeroSquadReview;
        }

        public override bool IsActionButtonHidden() {
            return true;
        }
        
        public override bool IsSliderHidden() {
            return true;
        }

        public override bool NeedToShowBunkerCheckbox() {
            return false;
        }

        public override bool NeedToShowHeroCheckbox() {
            return false;
        }

        public override bool IsBunkerTroopsVisible() {
            return false;
        }

        public override bool IsSectorTroopsVisible() {
            return true;
        }

        /// <summary>
        /// Returns false even though the base IsPreviewMode reports this mode as a preview, so the
        /// two methods give different answers.
        /// </summary>
        public override bool IsPreview() {
            return false;
        }

        public override bool UseHeroSquad() => true;
    }
}
