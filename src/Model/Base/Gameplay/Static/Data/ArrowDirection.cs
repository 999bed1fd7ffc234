/*
 * Arrow directions numbered one to four as Left, Top, Right, Bottom; zero names none.
 */
namespace Assets.Model.Base.Gameplay.Static.Data {
    public enum ArrowDirection {
        Left = 1,
        Top = 2,
        Right = 3,
        Bottom = 4,
    }
}
