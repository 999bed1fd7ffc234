/*
 * Configuration for missile sends: only sector troops are listed, the action button and slider are
 * shown, and both checkboxes are hidden.
 */
namespace Assets.ViewModel.Base.Forms.SendTroops {
    public class MissileModeConfigurator : BaseSTModeConfigurator {
        /// <summary>
        /// Missile mode subscribes to unit updates and shows check filters, but it is not in the
        /// base list that shows the hero outside troop groups.
        /// </summary>
        public MissileModeConfigurator() {
            _modeType = ModeType.Missile;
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

        public override bool IsBunkerTroopsVisible() {
            return false;
        }

        public override bool IsSectorTroopsVisible() {
            return true;
        }

        public override bool IsPreview() {
            return false;
        }

        public override bool NeedToShowHeroCheckbox() {
            return false;
        }
    }
}
