using System;

namespace Assets.ViewModel.Base.Common.Contextes.Core
{
    public class FloatProperty : Property<float>
    {
        public FloatProperty()
        {
        }

        public FloatProperty(float value) : base(value)
        {
        }

        /// <summary>
        /// Differences of 0.0001 or less are not changes: after 1.0, setting 1.00005 keeps 1.0 and
        /// notifies no one.
        /// </summary>
        public override bool IsValueDifferent(float value)
        {
            return Math.Abs(Value - value) > 0.0001f;
        }
    }
}
