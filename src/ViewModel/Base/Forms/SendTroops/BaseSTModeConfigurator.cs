/*
 * Common base for the send-troops form's mode configurators. Each subclass stores its mode in
 * _modeType from its constructor and answers the abstract visibility questions with fixed values.
 * The queries defined here decide from _modeType alone. So a subclass that inherits another, such
 * as ForwardModeConfigurator, keeps the parent's answers unless it overrides them or reassigns
 * _modeType.
 */
namespace Assets.ViewModel.Base.Forms.SendTroops {
    public abstract class BaseSTModeConfigurator {
        /// <summary>
        /// Stays None if a subclass constructor does not assign it, which makes every mode-based
        /// query below return false.
        /// </summary>
        protected ModeType _modeType;
        public enum ModeType {
            None = 0,
            Forward = 1,
            Intelligence = 2,
            ToBunker = 3,
            Return = 4,
            BunkerReturn = 5,
            HeroSquadReview = 6,
            Review = 7,
            Missile = 8,
            BattleReport = 9,
            SquadCreation = 10
        }
        
        public ModeType GetModeType => _modeType;

        public bool NeedToSubscribeSTFormOnUnitsUpdates() {
            return _modeType == ModeType.Forward ||
                   _modeType == ModeType.ToBunker ||
                   _modeType == ModeType.Return ||
                   _modeType == ModeType.BunkerReturn ||
                   _modeType == ModeType.Missile ||
                   _modeType == ModeType.SquadCreation;
        }

        public bool IsCheckFiltersVisible() {
            return _modeType == ModeType.Forward ||
                   _modeType == ModeType.ToBunker ||
                   _modeType == ModeType.Return ||
                   _modeType == ModeType.BunkerReturn ||
                   _modeType == ModeType.Missile ||
                   _modeType == ModeType.Intelligence;
        }

        
        public bool IsHeroShownOutsideTroopsGroups() {
            return _modeType == ModeType.Forward ||
                   _modeType == ModeType.ToBunker ||
                   _modeType == ModeType.BunkerReturn ||
                   _modeType == ModeType.SquadCreation ||
                   _modeType == ModeType.ToBunker;
        }

        
        /// <summary>
        /// Decided by mode type, separately from the abstract IsPreview: HeroSquadReview counts as
        /// a preview mode here, while its IsPreview returns false.
        /// </summary>
        public bool IsPreviewMode() {
            return _modeType == ModeType.BattleReport ||
                   _modeType == ModeType.Review ||
                   _modeType == ModeType.HeroSquadReview;
        }

        public abstract bool IsActionButtonHidden();
        public abstract bool IsSliderHidden();
        
        /// <summary>
        /// Отображать ли переключатель комплексов
        /// </summary>
        public abstract bool NeedToShowBunkerCheckbox();
        
        /// <summary>
        /// Отображать ли переключатель героического отряда
        /// </summary>
        public abstract bool NeedToShowHeroCheckbox();
        public abstract bool IsBunkerTroopsVisible();
        public abstract bool IsSectorTroopsVisible();
        public abstract bool IsPreview();
        /// <summary>
        /// Among the configurators here, HeroSquadReview and SquadCreation return true.
        /// </summary>
        public virtual bool UseHeroSquad() => false;
    }
}
