/*
 * Checks the map's rectangle and position arithmetic: a square built around a centre, growing it,
 * containment and intersection with borders that count as inside, and subtraction and equality of
 * positions.
 */
using Assets.ViewModel.Base.Controls.MainScene.Map;
using Xunit;

namespace Assembly_CSharp.Tests.Contexts
{
    public class MapArithmeticTests
    {
        [Fact]
        public void ACentredAreaHoldsItsBordersAndGrowsOnEverySide()
        {
            // A centre of 6,6 with size 10 gives borders from 1 to 11 on both axes (6 − 5 and 6 +
            // 5). Both ends count as inside, so 11,1 is contained and 12,6 is not.
            var area = new MapRectStruct(new MapPosStruct(6, 6), 10);
            Assert.Equal(new[] { 1, 1, 11, 11 }, new[] { area.X1, area.Y1, area.X2, area.Y2 });
            Assert.True(area.Contains(new MapPosStruct(11, 1)));
            Assert.False(area.Contains(new MapPosStruct(12, 6)));

            // After growing by 2, Square gives 196, which is 14 × 14. The grown rect holds the old
            // one but not the other way round.
            var grown = MapRectStruct.AddArea(area, 2);
            Assert.Equal(196, grown.Square());
            Assert.True(grown.Contains(area));
            Assert.False(area.Contains(grown));

            // Rects that only share a border still meet.
            Assert.True(area.Intersects(new MapRectStruct { X1 = 11, Y1 = 11, X2 = 20, Y2 = 20 }));
            // A rect starting at x 12 lies one step past the border at 11, so it does not meet the
            // area.
            Assert.False(area.Intersects(new MapRectStruct { X1 = 12, Y1 = 0, X2 = 20, Y2 = 20 }));
        }

        [Fact]
        public void PositionsDifferByTheirDrawHeightToo()
        {
            // Subtraction works per axis: 5 − 3 = 2 and 1 − 4 = −3, with a draw height of 0. A
            // draw height of 1 makes otherwise equal positions differ.
            Assert.Equal(new MapPosStruct(2, -3, 0), new MapPosStruct(5, 1) - new MapPosStruct(3, 4));
            Assert.NotEqual(new MapPosStruct(5, 1, 1), new MapPosStruct(5, 1));
        }
    }
}
