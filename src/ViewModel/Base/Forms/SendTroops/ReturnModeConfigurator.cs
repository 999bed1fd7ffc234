/*
 * Configuration for returning troops: sector troops are listed and bunker troops are not. The
 * action button, slider and hero checkbox are shown, without a bunker checkbox.
 */
namespace Assets.ViewModel.Base.Forms.SendTroops {
    public class ReturnModeConfigurator : BaseSTModeConfigurator {
        /// <summary>
        /// Unlike BunkerReturn, Return is absent from the base list that shows the hero outside
        /// troop groups.
        /// </summary>
        public ReturnModeConfigurator() {
            _modeType = ModeType.Return;
        }

        public override bool IsActionButtonHidden() {
            return false;
        }

        public override bool IsSliderHidden() {
            return false;
        }

        public override bool IsPreview() {
            return false;
        }

        public override bool NeedToShowBunkerCheckbox() {
            return false;
        }

        public override bool IsSectorTroopsVisible() {
            return true;
        }

        public override bool IsBunkerTroopsVisible() {
            return false;
        }

        public override bool NeedToShowHeroCheckbox() {
            return true;
        }
    }
}
