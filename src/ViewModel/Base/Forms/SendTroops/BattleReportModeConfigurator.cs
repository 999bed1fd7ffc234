/*
 * Read-only configuration for showing troops from a battle report: only sector troops are listed,
 * the action button and slider are hidden, and no checkbox is shown.
 */
namespace Assets.ViewModel.Base.Forms.SendTroops {
    public class BattleReportModeConfigurator : BaseSTModeConfigurator {
        /// <summary>
        /// BattleReport makes IsPreviewMode true and leaves the mode out of unit-update
        /// subscription and check filters.
        /// </summary>
        public BattleReportModeConfigurator() {
            _modeType = ModeType.BattleReport;
        }
        
        public override bool IsActionButtonHidden() {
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

        public override bool IsSliderHidden() {
            return true;
        }
        
        public override bool IsPreview() {
            return true;
        }
    }
}
