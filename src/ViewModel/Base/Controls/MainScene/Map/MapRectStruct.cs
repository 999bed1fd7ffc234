namespace Assets.ViewModel.Base.Controls.MainScene.Map
{
	using Assets.Model.Base.Gameplay.Map;

	/// <summary>
	/// A map rect by value. Contains and Intersects take both borders as inside.
	/// </summary>
	public struct MapRectStruct
	{
		public int X1;
		public int Y1;
		public int X2;
		public int Y2;

		/// <summary>
		/// A square of the given size centred on center: (6,6) with size 10 gives (1,1)-(11,11).
		/// </summary>
		public MapRectStruct(MapPosStruct center, int size)
		{
			this.X1 = center.X - size / 2;
			this.Y1 = center.Y - size / 2;
			this.X2 = this.X1 + size;
			this.Y2 = this.Y1 + size;
		}

		public int Width
		{
			get { return this.X2 - this.X1; }
		}

		public int Height
		{
			get { return this.Y2 - this.Y1; }
		}

		public int Square()
		{
			return this.Width * this.Height;
		}

		public bool Contains(MapPosStruct pos)
		{
			return pos.X >= this.X1 && pos.X <= this.X2 && pos.Y >= this.Y1 && pos.Y <= this.Y2;
		}

		public bool Contains(MapRectStruct rect)
		{
			return rect.X1 >= this.X1 && rect.X2 <= this.X2 && rect.Y1 >= this.Y1 && rect.Y2 <= this.Y2;
		}

		public bool Intersects(MapRectStruct rect)
		{
			return rect.X1 <= this.X2 && rect.X2 >= this.X1 && rect.Y1 <= this.Y2 && rect.Y2 >= this.Y1;
		}

		/// <summary>
		/// The rect grown by area on every side.
		/// </summary>
		public static MapRectStruct AddArea(MapRectStruct rect, int area)
		{
			return new MapRectStruct
			{
				X1 = rect.X1 - area,
				Y1 = rect.Y1 - area,
				X2 = rect.X2 + area,
				Y2 = rect.Y2 + area
			};
		}

		public MapRect ToMapRect()
		{
			return new MapRect { X1 = this.X1, Y1 = this.Y1, X2 = this.X2, Y2 = this.Y2 };
		}
	}
}
