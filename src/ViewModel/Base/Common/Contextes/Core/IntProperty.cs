namespace Assets.ViewModel.Base.Common.Contextes.Core
{
    public class IntProperty : Property<int>
    {
        public IntProperty()
        {
        }

        public IntProperty(int value) : base(value)
        {
        }

        /// <summary>
        /// Direct comparison instead of the base Equals(object) call, which boxes the argument.
        /// </summary>
        public override bool IsValueDifferent(int value)
        {
            return Value != value;
        }
    }
}
