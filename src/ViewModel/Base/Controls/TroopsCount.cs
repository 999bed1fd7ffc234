/*
 * Pairs two optional troop counts and adds them field by field, treating a missing count as zero.
 */
namespace Assets.ViewModel.Base.Controls
{
    public struct TroopsCount
    {
        public long? LooseCount;
        public long? TotalCount;

        public static TroopsCount operator +(TroopsCount a, TroopsCount b)
        {
            // The sum always has both values, so {null, 5} plus {3, null} gives {3, 5}.
            return new TroopsCount()
            {
                LooseCount = (a.LooseCount.HasValue ? a.LooseCount.Value : 0)+(b.LooseCount.HasValue ? b.LooseCount.Value : 0),
                TotalCount = (a.TotalCount.HasValue ? a.TotalCount.Value : 0)+(b.TotalCount.HasValue ? b.TotalCount.Value : 0)
            };
        }
    }
}
