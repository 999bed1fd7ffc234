/*
 * View property kinds: MonoBehoviour 0, GameObject 1 and Both 2.
 */
namespace Assets.Views.Base.Common.Binding {
    public enum ViewPropertyKind {
        MonoBehoviour,
        GameObject,
        Both
    }
}
