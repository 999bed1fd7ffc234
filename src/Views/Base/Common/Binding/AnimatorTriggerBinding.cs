using System;
using Assets.ViewModel.Base.Common.Contextes.Core;
using Assets.Views.Common.Binding.Core;
using UnityEngine;

namespace Assets.Views.Base.Common.Binding
{
    public class AnimatorTriggerBinding : NguiBinding
    {
        public Animator AnimatorToUse;
        private Property _currentStateId;

        protected override void Bind()
        {
            if (AnimatorToUse == null)
            {
                Debug.LogError(
                    string.Format("Animator trigger binding. Can't be null at node {0}",
                        gameObject.name));
                return;
            }

            // The bound property holds the index of the animator parameter to fire.
            _currentStateId = FindProperty(Path);
            if (_currentStateId == null)
                return;

            if (_currentStateId.GetRawValue().GetType() != typeof (Int32))
            {
                Debug.LogError(
                    string.Format("Animator trigger binding. Expected property of value int at node {0}",
                        gameObject.name));
                return;
            }
            _currentStateId.OnChange += OnChange;
        }

        protected override void Unbind()
        {
            Unsubscribe(ref _currentStateId);
        }

        protected override void OnChange()
        {
            var stateId = (int) _currentStateId.GetRawValue();

            // Ids outside the parameter range, including the -1 set on enable, fire nothing.
            if (stateId < 0 || AnimatorToUse.parameterCount <= stateId)
                return;


            // All triggers are cleared first so only the chosen one stays set.
            for (int index = 0; index < AnimatorToUse.parameterCount; index++)
            {
                AnimatorToUse.ResetTrigger(AnimatorToUse.parameters[index].name);
            }
            AnimatorToUse.SetTrigger(AnimatorToUse.parameters[stateId].name);
        }

        protected override void OnEnabled()
        {
            if (_currentStateId == null)
                return;
            
            // Resets the id to -1 on enable so a stale index does not fire again.
            _currentStateId.Set(-1);
        }
    }
}
