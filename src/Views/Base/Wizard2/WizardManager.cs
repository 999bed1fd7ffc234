using System.Collections.Generic;
using Assets.Model.Base.Common.Events;
using Assets.ViewModel.Base;
using Assets.Views.Base.Common.Misc;

namespace Assets.Views.Base.Wizard2
{
    /// <summary>
    /// Runs the wizards of the scene: it hears the game events through WizardEventManager, starts
    /// the first wizard whose start condition an event meets and moves it through its steps.
    /// One wizard runs at a time.
    /// </summary>
    public class WizardManager : SingletonBehavior<WizardManager>
    {
        /// <summary>
        /// Raised when a wizard starts, moves to another step or ends.
        /// </summary>
        public static readonly EventNoExcept StepsChanged = new EventNoExcept("WizardManager.StepsChanged");

        public List<Wizard> Wizards = new List<Wizard>();

        private readonly WizardEventManager _events = new WizardEventManager();
        private bool _initialized;

        public Wizard RunningWizard { get; private set; }

        public static bool IsInitialized
        {
            get { return Instance != null && Instance._initialized; }
        }

        public static bool HasActiveWizard()
        {
            return IsInitialized && Instance.RunningWizard != null;
        }

        /// <summary>
        /// While a step shades or locks the screen, only the wizard's own popup may open.
        /// </summary>
        public bool IsPopupAllowed(PopupType type)
        {
            if (type == PopupType.WizardPopup || RunningWizard == null || RunningWizard.RunningStep == null)
                return true;
            return RunningWizard.RunningStep.PopupState.Pointer == WizardPointer.None;
        }

        protected override void OnStarting()
        {
            _events.Subscribe(OnWizardEvent);
            _initialized = true;
        }

        protected override void OnDestroying()
        {
            _initialized = false;
            _events.Unsubscribe();
        }

        private void OnWizardEvent(IWizardEvent e)
        {
            if (RunningWizard == null)
            {
                RunningWizard = Wizards.Find(wizard => wizard.TryStart(e));
                if (RunningWizard == null)
                    return;
            }
            else
            {
                if (!RunningWizard.OnEvent(e))
                    return;
                if (RunningWizard.RunningStep == null)
                    RunningWizard = null;
            }

            StepsChanged.Dispatch();
        }
    }
}
