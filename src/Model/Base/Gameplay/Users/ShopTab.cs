/*
 * Shop tab indexes 0 to 4; the default value 0 is ResourceBuildings.
 */
namespace Assets.Model.Base.Gameplay.Users {
    public enum ShopTab {
        ResourceBuildings = 0,
        CommandBuildings = 1,
        MilitaryBuildings = 2,
        DefenseBuildings = 3,
        ImprovementBuildings = 4
    }
}
