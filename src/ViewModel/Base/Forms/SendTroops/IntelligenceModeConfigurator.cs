/*
 * Forward configuration for intelligence sends with the hero checkbox hidden; its constructor
 * overwrites the Forward mode type.
 */
namespace Assets.ViewModel.Base.Forms.SendTroops {
    public class IntelligenceModeConfigurator : ForwardModeConfigurator {
        public IntelligenceModeConfigurator() {
            _modeType = ModeType.Intelligence;
        }
        
        public override bool NeedToShowHeroCheckbox() {
            return false;
        }
    }
}
