using Assets.ViewModel.Base.Common.Contextes.Core;

namespace Assets.Views.Base.Common
{
    /// <summary>
    /// A popup that holds back every other popup opened while it is showing.
    /// </summary>
    public abstract class ModalPopup<TContext> : Popup<TContext>
        where TContext : IContext, new()
    {
        public override bool IsModal
        {
            get { return true; }
        }
    }
}
