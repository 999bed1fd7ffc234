/*
 * Configuration for returning troops from a bunker: only bunker troops are listed, with the action
 * button, slider and hero checkbox available and no bunker checkbox.
 */
namespace Assets.ViewModel.Base.Forms.SendTroops {
    public class BunkerReturnModeConfigurator : BaseSTModeConfigurator {
        /// <summary>
        /// In the base queries, BunkerReturn subscribes to unit updates, shows check filters and
        /// shows the hero outside troop groups.
        /// </summary>
        public BunkerReturnModeConfigurator() {
            _modeType = ModeType.BunkerReturn;
        }
        
        public override bool IsActionButtonHidden() {
            return false;
        }
        
        public override bool IsSliderHidden() {
            return false;
        }

        public override bool NeedToShowBunkerCheckbox() {
            return false;
        }

        public override bool NeedToShowHeroCheckbox() {
            return true;
        }

        public override bool IsBunkerTroopsVisible() {
            return true;
        }

        public override bool IsSectorTroopsVisible() {
            return false;
        }

        public override bool IsPreview() {
            return false;
        }
    }
}
