/*
 * Fully interactive configuration for sending troops forward: both bunker and sector troops are
 * listed, and every control and checkbox is shown.
 */
namespace Assets.ViewModel.Base.Forms.SendTroops {
    public class ForwardModeConfigurator : BaseSTModeConfigurator {
        /// <summary>
        /// Subclasses run this first and may then overwrite _modeType, as Intelligence and
        /// SquadCreation do; AllianceSendForReview keeps Forward.
        /// </summary>
        public ForwardModeConfigurator() {
            _modeType = ModeType.Forward;
        }

        public override bool IsActionButtonHidden() {
            return false;
        }
        
        public override bool IsSliderHidden() {
            return false;
        }

        public override bool NeedToShowBunkerCheckbox() {
            return true;
        }

        public override bool NeedToShowHeroCheckbox() {
            return true;
        }

        public override bool IsBunkerTroopsVisible() {
            return true;
        }

        public override bool IsSectorTroopsVisible() {
            return true;
        }

        public override bool IsPreview() {
            return false;
        }
    }
}
