/*
 * Plain pair of integer X and Y offsets, with no behavior.
 */
namespace Assets.Model.Base.Common.Settings
{
    public class SlotOffsets
    {
        public int X;
        public int Y;
    }
}
