/*
 * Drives MultiSpriteBinding from a bool property only, choosing between exactly two sprite names.
 * Bind, Unbind and OnChange replace the base versions, so int properties and OutOfRangeCaseIndex
 * are never used here.
 */
using System;
using Assets.ViewModel.Base.Common.Contextes.Core;

namespace Assets.Views.Base.Common.Binding.UI
{
    [Obsolete("Not used", true)]
    public class MultiSpriteToggleBinding : MultiSpriteBinding
    {
        protected Property<bool> SpriteNameToggle;

        /// <summary>
        /// Base Bind is not called, so a property that is not a bool property leaves
        /// SpriteNameToggle null and OnChange returns early.
        /// </summary>
        protected override void Bind()
        {
            this.SpriteNameToggle = this.FindProperty<bool>(this.Path);
            if (this.SpriteNameToggle != null)
            {
                this.SpriteNameToggle.OnChange += this.OnChange;
            }
        }

        protected override void Unbind()
        {
            this.Unsubscribe(ref this.SpriteNameToggle);
        }

        protected override void OnChange()
        {
            if (this.SpriteNameToggle == null || this.Values == null)
            {
                return;
            }

            if (this.Values.Count != 2)
            {
                throw new InvalidOperationException("Cannot use MultiSpriteToggleBinding with not 2 sprites.");
            }

            // true picks Values[0] and false picks Values[1], the reverse of the bool mapping in
            // MultiValueBinding.
            var value = (bool)this.SpriteNameToggle ? this.Values[0] : this.Values[1];

            this.SetNewValue(value);
            this.BaseOnChange();
        }
    }
}
