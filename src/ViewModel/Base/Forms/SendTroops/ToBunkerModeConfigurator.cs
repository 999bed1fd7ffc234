/*
 * Configuration for sending troops into a bunker: sector troops are listed and bunker troops are
 * not. The action button, slider and hero checkbox are shown.
 */
namespace Assets.ViewModel.Base.Forms.SendTroops {
    public class ToBunkerModeConfigurator : BaseSTModeConfigurator {
        /// <summary>
        /// In the base queries, ToBunker subscribes to unit updates, shows check filters and shows
        /// the hero outside troop groups.
        /// </summary>
        public ToBunkerModeConfigurator() {
            _modeType = ModeType.ToBunker;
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
            return false;
        }

        public override bool IsSectorTroopsVisible() {
            return true;
        }

        public override bool IsPreview() {
            return false;
        }
    }
}
