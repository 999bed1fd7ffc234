using System.Collections.Generic;
using System.Linq;
using Base.Common.Numerics;
using Json;
using Fixed = Base.Common.Numerics.Fixed;
using UnityEngine;
using Zlib;

namespace Assets.Model.Base.Gameplay.Map
{
	public class ChunkTile
	{
		[JsonAttribute("i")]
		public int Id;
		[JsonAttribute("h")]
		public int SectorHeight;
		[JsonAttribute("z")]
		public int Z;
	}

	public class ChunkDecor
	{
		[JsonAttribute("i")]
		public int Id;
		[JsonAttribute("x")]
		public int X;
		[JsonAttribute("y")]
		public int Y;
		[JsonAttribute("z")]
		public int Z;
		[JsonAttribute("sx")]
		public float ScaleX;
		[JsonAttribute("sy")]
		public float ScaleY;
		[JsonAttribute("sz")]
		public float ScaleZ;

		public ChunkDecor Clone()
		{
			return (ChunkDecor)MemberwiseClone();
		}
	}

	public class ChunkSlot
	{
		[JsonAttribute("x")]
		public int X;
		[JsonAttribute("y")]
		public int Y;
		[JsonAttribute("z")]
		public int Z;

		public override string ToString() { return X + ":" + Y + ":" + Z; }

		public ChunkSlot Clone()
		{
			return (ChunkSlot)MemberwiseClone();
		}
	}

	public class ChunkData
	{
		[JsonAttribute("t")]
		public List<ChunkTile> Tiles;
		[JsonAttribute("d")]
		public List<ChunkDecor> Decor;
		[JsonAttribute("e")]
		public List<ChunkSlot> Emitters;
		[JsonAttribute("r")]
		public List<ChunkSlot> Raids;
		[JsonAttribute("m")]
		public List<ChunkSlot> Mines;
	}

	public class MapChunks
	{
		[JsonAttribute("ts")]
		public int TileSize;
		[JsonAttribute("gs")]
		public int GridStep;
		[JsonAttribute("cs")]
		public int ChunkSize;
        [JsonAttribute("c")]
		public List<ChunkData> Chunks;
	}

	/// <summary>
	/// Clips a segment to a MapRect using integer map coordinates, with Fixed arithmetic for the
	/// intersection.
	/// </summary>
	class CohenSutherlandClipping
	{
		const int INSIDE = 0; // 0000
		const int LEFT = 1;   // 0001
		const int RIGHT = 2;  // 0010
		const int BOTTOM = 4; // 0100
		const int TOP = 8;    // 1000

		// Compute the bit code for a point (x, y) using the clip rectangle
		// bounded diagonally by (xmin, ymin), and (xmax, ymax)

		static int ComputeOutCode(MapRect r, MapPos p)
		{
			var code = INSIDE;          // initialised as being inside of clip window

			// The 0.0001 tolerance only matters for non-integer coordinates; integer points on an
			// edge count as inside.
			if (r.X1 - p.X > 0.0001)    // to the left of clip window
				code |= LEFT;
			else if (p.X - r.X2 > 0.0001) // to the right of clip window
				code |= RIGHT;
			if (r.Y1 - p.Y > 0.0001) // below the clip window
				code |= BOTTOM;
			else if (p.Y - r.Y2 > 0.0001) // above the clip window
				code |= TOP;

			return code;
		}

		// Cohen-Sutherland clipping algorithm clips a line from
		// P0=(x0,y0) to P1=(x1,y1) against a rectangle with 
		// diagonal from (xmin,ymin) to (xmax,ymax).
		public static bool Clip(MapRect clipRect, ref MapPos p0, ref MapPos p1)
		{
			// compute outcodes for P0, P1, and whatever point lies outside the clip rectangle
			var outcode0 = ComputeOutCode(clipRect, p0);
			var outcode1 = ComputeOutCode(clipRect, p1);

			// Each pass moves one outside endpoint onto a rectangle edge, so the loop ends once
			// both codes are zero or share a bit.
			while (true)
			{
				if ((outcode0 | outcode1) == 0)
				{
					// bitwise OR is 0: both points inside window; trivially accept and exit loop
					return true;
				}
				if ((outcode0 & outcode1) != 0)
				{
					// bitwise AND is not 0: both points share an outside zone (LEFT, RIGHT, TOP,
					// or BOTTOM), so both must be outside window; exit loop (accept is false)
					return false;
				}
				else
				{
					// failed both tests, so calculate the line segment to clip
					// from an outside point to an intersection with clip edge

					var pOut = new MapPos();
					// Clips P0 first whenever it is outside; P1 is handled on a later pass.
					var outcodeOut = (outcode0 != 0) ? outcode0 : outcode1;

					// At least one endpoint is outside the clip rectangle; pick it.
					// Now find the intersection point;
					// use formulas y = y0 + slope * (x - x0), x = x0 + (1 / slope) * (y - y0)

					if ((outcodeOut & TOP) != 0)
					{
						// clip to the top side  
						pOut.X = p0.X + (int)(new Fixed(p1.X - p0.X) * new Fixed(clipRect.Y2 - p0.Y) / new Fixed(p1.Y - p0.Y));
						pOut.Y = clipRect.Y2;
					}
					else if ((outcodeOut & BOTTOM) != 0)
					{
						// clip to the bottom side
						pOut.X = p0.X + (int)(new Fixed(p1.X - p0.X) * new Fixed(clipRect.Y1 - p0.Y) / new Fixed(p1.Y - p0.Y));
						pOut.Y = clipRect.Y1;
					}
					else if ((outcodeOut & RIGHT) != 0)
					{
						// clip to the right side
						pOut.Y = p0.Y + (int)(new Fixed(p1.Y - p0.Y) * new Fixed(clipRect.X2 - p0.X) / new Fixed(p1.X - p0.X));
						pOut.X = clipRect.X2;
					}
					else if ((outcodeOut & LEFT) != 0)
					{
						// clip to the left side
						pOut.Y = p0.Y + (int)(new Fixed(p1.Y - p0.Y) * new Fixed(clipRect.X1 - p0.X) / new Fixed(p1.X - p0.X));
						pOut.X = clipRect.X1;
					}

					// Now we move outside point to intersection point to clip
					// and get ready for next pass.
					if (outcodeOut == outcode0)
					{
						outcode0 = ComputeOutCode(clipRect, p0 = pOut);
					}
					else
					{
						outcode1 = ComputeOutCode(clipRect, p1 = pOut);
					}
				}
			}
		}
	}
}
