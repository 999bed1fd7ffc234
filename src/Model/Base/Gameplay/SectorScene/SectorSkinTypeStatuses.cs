/*
 * Sector skin statuses with implicit values zero to three, Normal being the default.
 */
namespace Assets.Model.Base.Gameplay.SectorScene {
    public enum SectorSkinTypeStatuses {
        Normal,
        Invisible,
        ForceDisabled,
        New
    }
}
