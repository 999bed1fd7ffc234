/*
 * Holds a sector building's grid position as X and Y plus a flipped flag, with readable formatting
 * and a field-by-field equality check.
 */
using System;
using UnityEngine;

namespace Assets.ViewModel.Base.Controls.MainScene.Sector
{
	public struct SectorBuildingPos
	{
		public int X;
		public int Y;
		public Boolean Flipped;

		/// <summary>
		/// Chains to the three-argument constructor with Flipped set to false.
		/// </summary>
		public SectorBuildingPos(int x, int y)
			: this(x, y, false)
		{

		}

		public SectorBuildingPos(int x, int y, Boolean flipped)
		{
			this.X = x;
			this.Y = y;
			this.Flipped = flipped;
		}

		public override string ToString()
		{
			return string.Format("[X = {0}, Y = {1}], Flipped = {2}", this.X, this.Y, this.Flipped);
		}

		/// <summary>
		/// All three fields must match, so (2, 3, true) and (2, 3, false) are unequal.
		/// </summary>
		public Boolean Equals(SectorBuildingPos p)
		{
			return (this.X == p.X && this.Y == p.Y && this.Flipped == p.Flipped);
		}
	}
}
