using System;
using System.Collections.Generic;
using Assets.Model.Base.Gameplay.Users.Data;
using UnityEngine;

namespace Assets.Views.Base.Wizard2
{
    /// <summary>
    /// A guided tutorial: it starts on an event that meets its start condition and then runs its
    /// steps in order, each until an event meets the step's finish condition.
    /// </summary>
    [Serializable]
    public class Wizard
    {
        [SerializeField] public UserTutorialId Id;
        [SerializeField] public WizardCondition StartCondition;
        [SerializeField] public List<WizardStep> Steps = new List<WizardStep>();

        private int _stepIndex = -1;
        private bool _completed;

        public WizardStep RunningStep { get; private set; }

        /// <summary>
        /// A wizard runs once a session; one without steps never starts.
        /// </summary>
        public bool TryStart(IWizardEvent e)
        {
            if (_completed || Steps == null || Steps.Count == 0 || StartCondition == null || !StartCondition.AppliesTo(e))
                return false;

            _stepIndex = 0;
            RunningStep = Steps[0];
            return true;
        }

        /// <summary>
        /// Moves to the next step when the event finishes the running one; after the last step
        /// RunningStep is null and the wizard is completed. Returns whether the step changed.
        /// </summary>
        public bool OnEvent(IWizardEvent e)
        {
            if (RunningStep == null || RunningStep.FinishCondition == null || !RunningStep.FinishCondition.AppliesTo(e))
                return false;

            _stepIndex++;
            RunningStep = _stepIndex < Steps.Count ? Steps[_stepIndex] : null;
            _completed = RunningStep == null;
            return true;
        }
    }
}
