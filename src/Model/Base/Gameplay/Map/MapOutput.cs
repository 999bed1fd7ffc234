/*
 * Holds the JSON-mapped shapes for world-map data: a map response with blocks, notes and a unit
 * map, plus the position, rectangle, block and updated-note types it uses. Short attribute keys
 * set the serialized field names. MapPos also packs a coordinate into a single grid id. It floors
 * each axis to a block index, then puts x in the high 16 bits and y in the low 16 bits.
 */
using System.Collections.Generic;
using Assets.Model.Base.Gameplay.Alliances.Notes;
using Assets.Model.Base.Gameplay.Locations.Notes;
using Assets.Model.Base.Gameplay.Units;
using Assets.Model.Base.Gameplay.Users.Notes;
using Assets.ViewModel.Base.Controls.MainScene.Map;
using Json;
using UnityEngine;

namespace Assets.Model.Base.Gameplay.Map
{
	public class MapOutput
	{
		[JsonAttribute("t")]
		public MapTypeId MapType;
		[JsonAttribute("b")]
		public List<MapBlock> Blocks;
		[JsonAttribute("n")]
		public List<UserNote> UserNotes;
		[JsonAttribute("l")]
		public List<LocationNote> LocationNotes;
		[JsonAttribute("a")]
		public List<AllianceNote> AllianceNotes;
		[JsonAttribute(".u")]
		public UnitMapResponseDto UnitMap;
	}

	public class UnitMapResponseDto
	{
		[JsonAttribute("c")]
		public List<int> ChangedBlocks;
		[JsonAttribute("u")]
		public List<Unit> Units;
	}

	public class MapPos
	{
		public MapPos()
		{
		}

		public MapPos(int x, int y)
		{
			X = x;
			Y = y;
		}
		
		[JsonAttribute("x")]
		public int X;
		[JsonAttribute("y")]
		public int Y;
		
		public int GetGridId(int gridStep)
		{
			return GetGridId(X, Y, gridStep);
		}

		/// <summary>
		/// Packs a position into one int, with x in the high half and y in the low half, each cut
		/// to 16 bits. With gridStep 1 the raw coordinates are packed; otherwise each is first
		/// turned into a block index. Example: x=25, y=-3, gridStep=10 gives block (2, -1), so (2
		/// &lt;&lt; 16) | 0xFFFF = 196607. gridStep must not be zero, or the division throws.
		/// </summary>
		public static int GetGridId(int x, int y, int gridStep)
		{
			return gridStep == 1 ?
				((short)x << 16) | ((short)y & 0xFFFF) :
				((short)ConvertPosToBlockPos(x, gridStep) << 16) | (ConvertPosToBlockPos(y, gridStep) & 0xFFFF);
		}

		/// <summary>
		/// Integer division truncates toward zero, so negative positions are shifted down first to
		/// get a floor. Example: i=-1, blockSize=10 gives (-1-10+1)/10 = -1, where a plain -1/10
		/// would give 0 and merge cells -9..9 into one block.
		/// </summary>
		static int ConvertPosToBlockPos(int i, int blockSize)
		{
			return i < 0 ? ((i - blockSize + 1) / blockSize) : i / blockSize; 
		}

		public MapPos Clone()
		{
			return new MapPos(X, Y);
		}
		
		public static MapPos Clone(MapPos m)
		{
			return m == null ? (null) : (m.Clone());
		}

		public MapPosStruct ToMapPosStruct()
		{
			return new MapPosStruct(X, Y, 0);
		}

		/// <summary>
		/// The exact type check means an instance of a type derived from MapPos never equals a
		/// MapPos.
		/// </summary>
		public override bool Equals(object obj)
		{
			if (ReferenceEquals(null, obj)) { return false; }
			if (ReferenceEquals(this, obj)) { return true; }
			if (obj.GetType() != typeof(MapPos)) { return false; }
			return Equals((MapPos) obj);
		}

		public bool Equals(MapPos other)
		{
			if (ReferenceEquals(null, other)) { return false; }
			if (ReferenceEquals(this, other)) { return true; }
			return other.X == X && other.Y == Y;
		}

		/// <summary>
		/// Equal X and Y always give equal hashes, which keeps this consistent with Equals;
		/// unchecked lets X*397 wrap instead of throwing.
		/// </summary>
		public override int GetHashCode()
		{
			unchecked
			{
				return (X*397) ^ Y;
			}
		}
		
		public override string ToString()
		{
			return string.Format("X: {0}, Y: {1}", X, Y);
		}
	}

	public class MapRect
	{
		[JsonAttribute("x")]
		public int X1;
		[JsonAttribute("y")]
		public int Y1;
		[JsonAttribute("v")]
		public int X2;
		[JsonAttribute("u")]
		public int Y2;

		/// <summary>
		/// Both objects must have the same runtime type, and all four corner fields must match.
		/// </summary>
		public override bool Equals(object obj)
		{
			if (obj == null || GetType() != obj.GetType())
				return false;

			var other = (MapRect) obj;
			return other.X1 == X1 && other.X2 == X2 && other.Y1 == Y1 && other.Y2 == Y2;
		}

		/// <summary>
		/// Every MapRect hashes to 0, so the hash stays the same when CopyFrom or field writes
		/// change a rect; only Equals tells rects apart.
		/// </summary>
		public override int GetHashCode()
		{
			return 0;
		}

		/// <summary>
		/// Overwrites this rect in place, so holders of this reference see the new bounds; a null
		/// other throws.
		/// </summary>
		public void CopyFrom(MapRect other)
		{
			X1 = other.X1;
			X2 = other.X2;
			Y1 = other.Y1;
			Y2 = other.Y2;
		}

		public override string ToString()
		{
			return string.Format("[{{X1: {0}, Y1: {1}}}, {{X2: {2}, Y2: {3}}}]", X1, Y1, X2, Y2);
		}
	}

	public class MapBlock
	{
		[JsonAttribute("i")]
		public int Id;
		[JsonAttribute("u")]
		public long? UserNotesRev;
		[JsonAttribute("l")]
		public long? LocationNotesRev;
		[JsonAttribute(".n")]
		public int UnitsHashCode;
		
		[JsonSkip]
		public List<Unit> Units;

		public MapBlock()
		{
		}

		public MapBlock(int id)
		{
			Id = id;
		}

		[JsonSkip]
		public MapPos Position { get; set; }
		[JsonSkip]
		public System.DateTime AddedTime { get; set; }

		/// <summary>
		/// MemberwiseClone is shallow, so Position is shared with the original. Units, which is not
		/// serialized, is cleared so the copy holds only serializable state.
		/// </summary>
		public MapBlock CloneSerializable()
		{
			var clone = (MapBlock) MemberwiseClone();
			clone.Units = null;
			return clone;
		}
	}

	public class UpdatedNote
	{
		[JsonAttribute("u")]
		public UserNote UserNote;
		[JsonAttribute("b")]
		public long? UserBlockRev;
		[JsonAttribute("l")]
		public LocationNote LocationNote;
		[JsonAttribute("d")]
		public long? LocationBlockRev;
		[JsonAttribute("t")]
		public long? TowerBlockId;
		[JsonAttribute("r")]
		public long? TowerBlockRev;

		/// <summary>
		/// A user note takes precedence over a location note; null when neither is set.
		/// </summary>
		public MapPos GetEntityPos()
		{
			if (UserNote != null)
				return UserNote.MapPos;
			if (LocationNote != null)
				return LocationNote.MapPos;
			return null;
		}

		/// <summary>
		/// The user block revision wins over the location one; tower revisions are not considered.
		/// </summary>
		public long? GetEntityRev()
		{
			return UserBlockRev ?? LocationBlockRev;
		}
	}
}
