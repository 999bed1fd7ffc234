/*
 * Binds a numeric view-model property to a sibling IStateSetter component. On each change of the
 * property at Path, it waits one frame, casts the current value to int and passes it as the state
 * index. Binding is skipped when no setter component, no property or no numeric getter is found.
 */
using System;
using System.Collections;
using Assets.ViewModel.Base.Common.Contextes.Core;
using Assets.Views.Common.Animations;
using Assets.Views.Common.Binding.Core;
using Assets.Views.Common.Binding.Core.Helpers;
using Object = UnityEngine.Object;

namespace Assets.Views.Common.Binding
{
    [Obsolete]
    public class AnimationStateBinding : NguiBinding
    {
        private Property _property;
        private NumericPropertiesHelper _numericHelper;
        private IStateSetter _animationSetter;

        protected override void OnAwake()
        {
            _animationSetter = GetComponent(typeof (IStateSetter)) as IStateSetter;
        }

        protected override void Bind()
        {
            if (_animationSetter == null)
            {
                return;
            }
            _property = FindProperty(Path);
            if (_property == null)
            {
                return;
            }
            _numericHelper = new NumericPropertiesHelper();
            if (!_numericHelper.UpdateGetter(_property))
            {
                return;
            }
            _property.OnChange += OnChange;
        }

        protected override void Unbind()
        {
            // After Unbind drops the subscription and the helper, OnChange returns early.
            Unsubscribe(ref _property);
            _numericHelper = null;
        }

        protected override void OnChange()
        {
            if (_numericHelper == null || _animationSetter == null)
            {
                return;
            }

            // While the object is inactive no animation starts, but BaseOnChange still runs.
            if (gameObject.activeSelf && gameObject.activeInHierarchy)
            {
                StartCoroutine(StartAnimation());
            }
            
            BaseOnChange();
        }

        private IEnumerator StartAnimation()
        {
            yield return null;
            // The cast truncates, so a value of 2.9 selects state 2. The AnimationStateSetter
            // above waits one more frame before applying it.
            int stateIndex = (int) _numericHelper.GetValue();
            _animationSetter.SetState(stateIndex);
        }
    }
}
