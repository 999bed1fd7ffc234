/*
 * Describes the static map read from JSON: tile size, grid step, chunk size and the list of
 * chunks. Each chunk carries tiles, decor and integer-keyed slots.
 */
using System;
using Json;
using Assets.Model.Base.Gameplay.Map;
using System.Collections.Generic;

namespace Assets.Model.Base.Gameplay.Static.Data
{
	public class StaticMapData
	{
		[Json("ts")] public Int32 TileSize;

		[Json("gs")] public Int32 GridStep;
		[Json("cs")] public Int32 ChunkSize;

		[Json("c")] public List<StaticChunkData> Chunks;
	}

	public class StaticChunkData
	{
		[Json("t")] public List<ChunkTile> Tiles;
		[Json("d")] public List<ChunkDecor> Decor;
		[Json("s")] public Dictionary<Int32, Int32> Slots;
	}
}
