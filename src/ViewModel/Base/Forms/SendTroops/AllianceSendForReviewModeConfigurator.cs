/*
 * Forward mode with the hero checkbox hidden; the mode type stays Forward, set by the base
 * constructor.
 */
namespace Assets.ViewModel.Base.Forms.SendTroops {
    public class AllianceSendForReviewModeConfigurator : ForwardModeConfigurator {
        public AllianceSendForReviewModeConfigurator() : base() {
        }

        public override bool NeedToShowHeroCheckbox() {
            return false;
        }
    }
}
