/*
 * Shows a prefab instance as a child while a bound bool property is true and destroys it when the
 * property turns false. Bind looks the property up by Path, subscribes and applies the current
 * value. OnEnabled applies the value again, and Unbind drops the subscription.
 */
using Assets.ViewModel.Base.Common.Contextes.Core;
using Assets.Views.Base.Common.Binding.Core;
using Assets.Views.Common.Binding.Core;
using UnityEngine;

namespace Assets.Views.Base.Controls.MainScene.Sector.Building
{
    public class CommandCenterAnimationBinding : NguiBinding
    {
        public GameObject SectorAttackAnimationPrefab;

        private Property<bool> _isSectorUnderAttack;
        private GameObject _sectorUnderAttackAnimation;

        protected override void Bind()
        {
            base.Bind();
            _isSectorUnderAttack = this.FindProperty<bool>(Path);
            _isSectorUnderAttack.OnChange += IsSectorUnderAttackOnChange;
            IsSectorUnderAttackOnChange();
        }

        protected override void Unbind()
        {
            base.Unbind();
            this.Unsubscribe(ref _isSectorUnderAttack);
        }

        protected override void OnEnabled()
        {
            base.OnEnabled();
            IsSectorUnderAttackOnChange();
        }

        private void IsSectorUnderAttackOnChange()
        {
            // Until Bind has found the property, there is nothing to show or hide.
            if (_isSectorUnderAttack == null) return;

            var isSectorUnderAttack = (bool) _isSectorUnderAttack;
            if (isSectorUnderAttack)
            {
                CreateAnimation();
            }
            else
            {
                DestroyAnimation();
            }
        }

        private void CreateAnimation()
        {
            // Only one instance is created, however often the property reports true.
            if (_sectorUnderAttackAnimation == null)
            {
                _sectorUnderAttackAnimation = NGUITools.AddChild(gameObject, SectorAttackAnimationPrefab);
            }
        }

        private void DestroyAnimation()
        {
            if (_sectorUnderAttackAnimation != null)
            {
                Destroy(_sectorUnderAttackAnimation);
                // Clearing the reference lets the next true value create a fresh instance.
                _sectorUnderAttackAnimation = null;
            }
        }
    }
}
