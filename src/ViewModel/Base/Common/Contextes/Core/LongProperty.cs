namespace Assets.ViewModel.Base.Common.Contextes.Core
{
    public class LongProperty : Property<long>
    {
        public LongProperty()
        {
        }

        public LongProperty(long value) : base(value)
        {
        }

        /// <summary>
        /// Direct comparison instead of the base Equals(object) call, which boxes the argument.
        /// </summary>
        public override bool IsValueDifferent(long value)
        {
            return Value != value;
        }
    }
}
