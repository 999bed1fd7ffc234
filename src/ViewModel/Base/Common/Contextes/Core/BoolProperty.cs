namespace Assets.ViewModel.Base.Common.Contextes.Core
{
    public class BoolProperty : Property<bool>
    {
        public BoolProperty()
        {
        }

        public BoolProperty(bool value) : base(value)
        {
        }

        /// <summary>
        /// Direct comparison instead of the base Equals(object) call, which boxes the argument.
        /// </summary>
        public override bool IsValueDifferent(bool value)
        {
            return Value != value;
        }
    }
}
