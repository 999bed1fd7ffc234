/*
 * Read-only review configuration: sector troops only, with the action button, slider and both
 * checkboxes hidden.
 */
namespace Assets.ViewModel.Base.Forms.SendTroops {
    public class ReviewModeConfigurator : BaseSTModeConfigurator {
        /// <summary>
        /// Review subscribes to no unit updates and shows no check filters in the base queries.
        /// </summary>
        public ReviewModeConfigurator() {
            _modeType = ModeType.Review;
        }
        
        public override bool IsActionButtonHidden() {
            return true;
        }

        public override bool NeedToShowBunkerCheckbox() {
            return false;
        }
        
        public override bool IsBunkerTroopsVisible() {
            return false;
        }

        public override bool NeedToShowHeroCheckbox() {
            return false;
        }

        public override bool IsSliderHidden() {
            return true;
        }
        
        /// <summary>
        /// Agrees with the base IsPreviewMode, which also treats Review as a preview, so both
        /// preview checks return true here.
        /// </summary>
        public override bool IsPreview() {
            return true;
        }

        public override bool IsSectorTroopsVisible() {
            return true;
        }
    }
}
