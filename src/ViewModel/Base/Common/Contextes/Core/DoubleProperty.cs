using System;

namespace Assets.ViewModel.Base.Common.Contextes.Core
{
    public class DoubleProperty : Property<double>
    {
        public DoubleProperty()
        {
        }

        public DoubleProperty(double value) : base(value)
        {
        }

        /// <summary>
        /// Differences of 0.000001 or less are not changes, so the old value stays and no one is
        /// notified.
        /// </summary>
        public override bool IsValueDifferent(double value)
        {
            return Math.Abs(Value - value) > 0.000001;
        }
    }
}
