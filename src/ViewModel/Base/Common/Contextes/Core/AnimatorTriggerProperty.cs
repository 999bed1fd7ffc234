namespace Assets.ViewModel.Base.Common.Contextes.Core
{
    public class AnimatorTriggerProperty : Property<int>
    {
        public AnimatorTriggerProperty() : base(-1)
        {
        }

        public AnimatorTriggerProperty(int value) : base(value)
        {
        }

        /// <summary>
        /// Every Set counts as a change, so setting the same trigger again still notifies.
        /// </summary>
        public override bool IsValueDifferent(int value)
        {
            return true;
        }
    }
}
