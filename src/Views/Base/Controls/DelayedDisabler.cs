/*
 * Binds a bool property found by Path and, ten seconds after each enable, sets it to false. Each
 * enable starts its own coroutine, and the null check skips the reset when no property was bound.
 */
using System.Collections;
using Assets.ViewModel.Base.Common.Contextes.Core;
using Assets.Views.Common.Binding.Core;
using UnityEngine;

namespace Assets.Views.Base.Controls
{
    public class DelayedDisabler : NguiBinding
    {
        private Property<bool> _disabling;

        protected override void Bind()
        {
            _disabling = FindProperty<bool>(Path);
        }

        protected override void Unbind()
        {
            Unsubscribe(ref _disabling);
        }

        protected override void OnEnabled()
        {
            StartCoroutine(DisableOnSeconds());
        }

        IEnumerator DisableOnSeconds()
        {
            yield return new WaitForSeconds(10);
            if (_disabling != null)
            {
                _disabling.Set(false);
            }
        }
    }
}
