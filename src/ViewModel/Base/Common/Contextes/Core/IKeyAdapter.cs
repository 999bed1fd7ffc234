/*
 * Exposes one read-only long Key.
 */
namespace Assets.ViewModel.Base.Common.Contextes.Core {
    public interface IKeyAdapter {
        long Key { get; }
    }
}
