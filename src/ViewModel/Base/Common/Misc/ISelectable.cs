/*
 * Items that can be selected and deselected.
 */
namespace Assets.ViewModel.Base.Common.Misc {
    public interface ISelectable {
        void Select();
        void Deselect();
    }
}
