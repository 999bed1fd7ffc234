/*
 * Forward configuration for building a hero squad; its mode type hides the check filters.
 */
namespace Assets.ViewModel.Base.Forms.SendTroops {
    public class SquadCreationModeConfigurator : ForwardModeConfigurator {
        public SquadCreationModeConfigurator() {
            _modeType = ModeType.SquadCreation;
        }

        public override bool UseHeroSquad() => true;
    }
}
