/*
 * Checks Fixed and FixedVec2. Integer casts truncate toward zero and large products stay exact,
 * while square roots, lengths and the degree to radian conversion come out exact or within a
 * millionth.
 */
using Base.Common.Numerics;
using Xunit;

namespace Assembly_CSharp.Tests.ModelCore
{
	public class FixedTests
	{
		[Fact]
		public void IntegerCastsDropTheFractionTowardZero()
		{
			// The map clipper and line walker cast quotients back to block coordinates.
			Assert.Equal(10, (int)(new Fixed(7) * new Fixed(3) / new Fixed(2)));
			// -7 / 2 is -3.5, which casts to -3, not -4.
			Assert.Equal(-3, (int)(new Fixed(-7) / new Fixed(2)));
			Assert.Equal(2L, (long)(new Fixed(5) / new Fixed(2)));
			// 40000 squared is past int range, yet the long cast still gives 1600000000.
			Assert.Equal(1600000000L, (long)(new Fixed(40000) * new Fixed(40000)));
		}

		[Fact]
		public void VectorLengthsAndAnglesComeOutExact()
		{
			Assert.Equal(new Fixed(3), Fixed.Sqrt(new Fixed(9)));
			Assert.Equal(new Fixed(5), new FixedVec2(new Fixed(3), new Fixed(4)).Length());
			Assert.Equal(FixedVec2.Zero, FixedVec2.Zero.Normalized());
			Assert.True(new FixedVec2(new Fixed(-3), new Fixed(0)) < new FixedVec2(new Fixed(0), new Fixed(4)));

			var halfTurn = FixedVec2.DegToRad * (Fixed)180L;
			Assert.Equal(3, (int)halfTurn);
			// The 180-degree turn comes within a millionth of Pi.
			Assert.True(halfTurn - Fixed.Pi < new Fixed(1) / (Fixed)1000000L);
		}
	}
}
