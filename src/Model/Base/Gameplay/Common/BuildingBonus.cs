/*
 * A plain display container for one building bonus; Resources starts as a fresh instance so
 * callers can fill it without creating one.
 */
namespace Assets.Model.Base.Gameplay.Common
{
    public class BuildingBonus
    {
        public string Name;
        public string Value;
        public string PostValue;
        public bool IsResourcesProduction;
        public bool IsExtractorRig;
        public Resources Resources = new Resources();
    }
}
