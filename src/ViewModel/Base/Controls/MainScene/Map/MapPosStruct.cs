/*
 * Value type for map coordinates plus draw height, with subtraction and equality over all three
 * fields.
 */
namespace Assets.ViewModel.Base.Controls.MainScene.Map
{
	using Assets.Model.Base.Gameplay.Map;

	/// <summary>
	/// A map position by value. Z is the draw height; it takes part in equality.
	/// </summary>
	public struct MapPosStruct
	{
		public int X;
		public int Y;
		public int Z;

		public MapPosStruct(int x, int y)
			: this(x, y, 0)
		{
		}

		public MapPosStruct(int x, int y, int z)
		{
			this.X = x;
			this.Y = y;
			this.Z = z;
		}

		public MapPosStruct(MapPos pos, int z = 0)
			: this(pos.X, pos.Y, z)
		{
		}

		public static MapPosStruct operator -(MapPosStruct a, MapPosStruct b)
		{
			// Z is subtracted as well, so two positions at the same height give a difference with
			// Z 0.
			return new MapPosStruct(a.X - b.X, a.Y - b.Y, a.Z - b.Z);
		}

		public static bool operator ==(MapPosStruct a, MapPosStruct b)
		{
			return a.X == b.X && a.Y == b.Y && a.Z == b.Z;
		}

		public static bool operator !=(MapPosStruct a, MapPosStruct b)
		{
			return !(a == b);
		}

		public override bool Equals(object obj)
		{
			return obj is MapPosStruct && this == (MapPosStruct) obj;
		}

		public override int GetHashCode()
		{
			unchecked
			{
				// Equal structs hash alike because all three fields feed the hash; for 1, 2, 3 it
				// is 397 ^ 62 ^ 3 = 432.
				return (this.X * 397) ^ (this.Y * 31) ^ this.Z;
			}
		}
	}
}
