/*
 * Two normalization modes, Full and Light, with implicit values zero and one.
 */
namespace Assets.Model.Base.Gameplay.Normalization {
    public enum NormalizationMode {
        Full,
        Light
    }
}
