/*
 * Item discount groups; None is 0, the enum's default.
 */
namespace Assets.Model.Base.Gameplay.Items.Data
{
    public enum ItemDiscountGroup
    {
        None = 0,
        BlackMarketConsumables = 1
    }
}
