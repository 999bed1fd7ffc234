/*
 * Holds one table row for a view: a property name with an integer current value and next value.
 * Set fills all three and returns the same instance, so a row can be created and filled in one
 * expression.
 */
using Assets.ViewModel.Base.Common.Contextes;
using Assets.ViewModel.Base.Common.Contextes.Core;
using Assets.ViewModel.Base.Common.Localization;
using Assets.ViewModel.Base.Controls;

namespace Assets.ViewModel.Base.Forms.TechInfo
{
    public class TechInfoSpecificTableItemContext : SimpleContext
    {
        public readonly StringProperty PropertyName = new StringProperty();
        public readonly IntProperty Current = new IntProperty();
        public readonly IntProperty Next = new IntProperty();

        public TechInfoSpecificTableItemContext()
        {
        }

        /// <summary>
        /// Overwrites all three properties together, so a reused row never mixes values from two
        /// different calls.
        /// </summary>
        public TechInfoSpecificTableItemContext Set(string propertyName, int current, int next)
        {
            PropertyName.Set(propertyName);
            Current.Set(current);
            Next.Set(next);
            return this;
        }
    }
}
