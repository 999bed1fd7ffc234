/*
 * Holds the bundle manifest in one assignable field, with no logic.
 */
namespace Assets.Model.Base.Common.Settings
{
    using Assets.Model.Base.Gameplay.Login.Bundles;

    public class BundleSettings
    {
        public Manifest Manifest;
    }
}
