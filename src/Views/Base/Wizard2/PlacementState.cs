/*
 * Records whether an item has been Added (0, the default) or Removed.
 */
namespace Assets.Views.Base.Wizard2
{
    public enum PlacementState
    {
        Added = 0,
        Removed = 1
    }
}
