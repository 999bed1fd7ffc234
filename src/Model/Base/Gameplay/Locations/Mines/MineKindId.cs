/*
 * Mine kinds numbered 0 to 5; Uranium at 0 is the default.
 */
namespace Assets.Model.Base.Gameplay.Locations.Mines
{
    public enum MineKindId
    {
        Uranium = 0,
        Titanite = 1,
        Money = 2,
        GoldMoney = 3,
        Artifact = 4,
        Biochips = 5
    }
}
