namespace Assets.ViewModel.Base.Common.Contextes.Core
{
    public class ReadonlyProperty<T> : Property<T>
    {
        /// <summary>
        /// Public writes are refused; only code in this assembly can change the value, through
        /// InternalSetValue.
        /// </summary>
        public override bool Set(T value)
        {
            return false;
        }

        internal void InternalSetValue(T value)
        {
            base.Set(value);
        }
    }
}
