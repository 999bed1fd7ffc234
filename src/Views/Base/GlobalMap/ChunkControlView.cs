/*
 * Builds a map chunk under this Unity object from chunk data, and can also write an edited chunk
 * back to a file. Chunk data comes either from the JSON file at SavePath or from static map data.
 * It becomes a square grid of tile prefabs and decor objects, plus, in development mode, slot
 * markers, a line grid and sector placeholders. Loading runs FillUpTiles, which fills
 * ChunkInnerData and the Tiles prefab grid, and then UpdateChunk, which destroys every child and
 * rebuilds each container. UpdateTiles writes per-tile ids and heights into ChunkInnerData, and
 * the sector height queries read them from there. The context-menu commands go the other way: they
 * read the scene hierarchy back into ChunkData and rewrite the whole MapChunks file.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using Assets.Model.Base;
using Assets.Model.Base.Common.Logging;
using Assets.Model.Base.Gameplay.Map;
using Assets.Model.Base.Gameplay.Static;
using Assets.Model.Base.Gameplay.Static.Data;
using Assets.ViewModel.Base;
using Assets.ViewModel.Base.Common.Contextes;
using Assets.ViewModel.Base.Controls.MainScene.Map;
using Assets.Views.Common.Utils;
using UnityEngine;
using Json;

namespace Assets.Views.Base.GlobalMap
{
	public class ChunkControlView : MonoBehaviour
	{
		/// <summary>
		/// Multiplier for a tile's SectorHeight level: a tile with level 1 and Z 5 gives 1 * -48 +
		/// 5 = -43 in GetSectorHeight.
		/// </summary>
		public const int SectorHill = -48;

		/// <summary>
		/// Names of the child containers built by the Update methods; the Save methods and
		/// UpdateAnimationState find the same containers by these names.
		/// </summary>
		private const string TilesFolderName = "Tiles";
		private const string DecorFolderName = "Decor";
		private const string EmittersFolderName = "Emitters";
		private const string RaidsFolderName = "Raids";
		private const string MinesFolderName = "Mines";
		private const string DebugGridFolderName = "DebugGrid";
		private const string DebugSectorsFolderName = "DebugSectors";

		private static readonly ILog Log = LogManager.GetLogger(MethodInfo.GetCurrentMethod().DeclaringType);

        /// <summary>
        /// Maps a tile id to its sector level (0 or 1). Only ids 0 to 14 are present, so any other
        /// id throws KeyNotFoundException in GetSectorHeightWithinTile.
        /// </summary>
        private static readonly Dictionary<int, int> SectorHeightWithinTile = new Dictionary<int, int>
        {
            { 0, 0 },
            { 1, 0 },
            { 2, 0 },
            { 3, 0 },
            { 4, 1 },
            { 5, 0 },
            { 6, 1 },
            { 7, 1 },
            { 8, 1 },
            { 9, 0 },
            { 10, 1 },
            { 11, 0 },
            { 12, 0 },
            { 13, 0 },
            { 14, 1 },
        };
        /// <summary>
        /// Maps a decor id to the resource name prefix used to build the decor's Resources path in
        /// UpdateDecors.
        /// </summary>
        private static readonly Dictionary<int, string> DecorsMap = new Dictionary<int, string>
        {
            { 0, "Decor_Airport" },
            { 1, "Decor_Cascade" },
            { 2, "Decor_Crack" },
            { 3, "Decor_Crater" },
            { 4, "Decor_Dam" },
            { 5, "Decor_Dunes" },
            { 6, "Decor_Forest" },
            { 7, "Decor_Powerstation" },
            { 8, "Decor_SmallRoks" },
            { 9, "Decor_Volcano" },
            { 10, "Decor_Railstation" },
            { 11, "Decor_Seaport" },
            { 12, "Decor_Dump" },
            { 13, "Decor_Base" },
            { 14, "Decor_Load" },
            { 15, "Decor_BarrelLoad" },
            { 16, "Decor_Crater01" },
            { 17, "Decor_Crater02" },
            { 18, "Decor_Crater03" },
            { 19, "Decor_Crater04" },
            { 20, "Decor_Houses" }
        };

        /// <summary>
        /// Inspector switches that UpdateChunk checks before building the debug containers;
        /// SectorPlaceholder must be set for sectors to be drawn.
        /// </summary>
        [Serializable]
        public class DevelopmentModeParams
        {
            public bool Enabled;
            public bool ShowGrid;
            public bool ShowRaidSlots;
            public bool ShowMineSlots;
            public bool ShowEmitterSlots;
            public bool LoadFromFile;
            public GameObject SectorPlaceholder;
            public Font Font;
        }

        /// <summary>
        /// Wraps one row so the inspector can serialize the grid, since Unity does not serialize a
        /// list of lists directly.
        /// </summary>
        [Serializable]
        public class RowList
        {
            public List<GameObject> Row;
        }

        /// <summary>
        /// Runtime copy of the loaded chunk, shared by the load, rebuild, save and height-query
        /// methods.
        /// </summary>
        private class ChunkInnerData
        {
            /// <summary>
            /// Row-major, one entry per built tile; the index is row * rowWidth + column.
            /// </summary>
            public readonly List<ChunkTile> Tiles = new List<ChunkTile>();
            public readonly List<ChunkDecor> Decors = new List<ChunkDecor>();
            public readonly List<ChunkSlot> Emitters = new List<ChunkSlot>();
            public readonly List<ChunkSlot> Raids = new List<ChunkSlot>();
            public readonly List<ChunkSlot> Mines = new List<ChunkSlot>();
        }

        public DevelopmentModeParams DevelopmentMode;

        public int ChunkId;

        /// <summary>
        /// Target of SaveChunkToFile and source for LoadChunkFromFile; the whole MapChunks set is
        /// stored in this one file.
        /// </summary>
        public string SavePath = "D:/chunk.json";

        public bool DecorEnabled;
        /// <summary>
        /// Reads the scene-wide animation flag on every access and copies it into DecorEnabled, so
        /// a value set on that field in the inspector is overwritten here.
        /// </summary>
        public bool IsDecorEnabled
        {
            get
            {
                DecorEnabled = (bool)AppViewModel.SceneManager.UiSceneContext.IsAnimationEnabled;
                
                return DecorEnabled;
            }
        }

        public int TileSize { get; set; }
        public int GridStep { get; set; }
        public int ChunkSize { get; set; }

        /// <summary>
        /// Prefab grid filled by FillUpTiles, one RowList per row; null entries are void tiles that
        /// UpdateTiles skips.
        /// </summary>
        public List<RowList> Tiles;
        /// <summary>
        /// Chunk origin used by the instance height queries.
        /// </summary>
        public ElementPosition CurrentPosition;

		private readonly ChunkInnerData _chunkInnerData = new ChunkInnerData();

        public static int GetSectorHeightWithinTile(int tileId)
        {
            return SectorHeightWithinTile[tileId];
        }

        /// <summary>
        /// Finds the tile under pos from its grid offset to the chunk origin. With chunkSize 4 and
        /// offset (2, 1), the index is 1 * 4 + 2 = 6. tilesList must hold chunkSize * chunkSize
        /// entries in row-major order, or the indexer throws.
        /// </summary>
        public static int GetSectorHeight(ElementPosition pos, ElementPosition chunkPos, int chunkSize, List<ChunkTile> tilesList)
        {
            MapPosStruct relativeGridPosition = pos.GridPosition - chunkPos.GridPosition;
            int tileIndex = relativeGridPosition.Y * chunkSize + relativeGridPosition.X;
            ChunkTile first = tilesList[tileIndex];
            return first.SectorHeight * SectorHill + first.Z;
        }

        /// <summary>
        /// Looks up a height in the static map data, not in this view's tiles. The world offset
        /// from the chunk origin is turned into a grid id with step 1, and height is -1 when that
        /// id has no slot.
        /// </summary>
        public static bool TryGetLocationHeight(ElementPosition pos, ElementPosition chunkPos, out int height)
        {
            var staticMapData = StaticData.Current.MapData;
            var staticChunk = staticMapData.Chunks[MapChunksController.CalculateChunkIndex(chunkPos)];

            var gridId = Assets.Model.Base.Gameplay.Map.MapPos.GetGridId(pos.WorldPosition.X - chunkPos.WorldPosition.X,
                pos.WorldPosition.Y - chunkPos.WorldPosition.Y, 1);
            var slotHeight = -1;
            var res = staticChunk.Slots.TryGetValue(gridId, out slotHeight);

            height = res ? slotHeight : -1;

            return res;
        }

        public int GetSectorHeight(ElementPosition pos)
        {
        	return GetSectorHeight(pos, this.CurrentPosition, this.ChunkSize, _chunkInnerData.Tiles);
        }

        /// <summary>
        /// Returns -1 when the static chunk has no slot for pos, since the bool result is dropped.
        /// </summary>
        public int GetLocationHeight(ElementPosition pos)
        {
			int height;
        	TryGetLocationHeight(pos, CurrentPosition, out height);
            return height;
        }

		[ContextMenu("UpdateChunk")]
		public void UpdateChunk()
		{
			UpdateChunk(null);
		}

		/// <summary>
		/// Order matters: children are cleared first so each container is created fresh.
		/// UpdateTiles must run before UpdateDebugSectors, because the sectors read tile heights
		/// that UpdateTiles writes into ChunkInnerData.
		/// </summary>
		public void UpdateChunk(Dictionary<string, GameObject> cache)
		{
			this.DestroyChildren();
			this.UpdateTiles();
			if (IsDecorEnabled)
			{
				this.UpdateDecors(cache);	
			}
			
			if (this.DevelopmentMode.Enabled)
			{
				if (this.DevelopmentMode.ShowEmitterSlots)
				{
					this.UpdateSlots(EmittersFolderName, this._chunkInnerData.Emitters);
				}
				if (this.DevelopmentMode.ShowRaidSlots)
				{
					this.UpdateSlots(RaidsFolderName, this._chunkInnerData.Raids);
				}
				if (this.DevelopmentMode.ShowMineSlots)
				{
					this.UpdateSlots(MinesFolderName, this._chunkInnerData.Mines);
				}
				if (this.DevelopmentMode.SectorPlaceholder != null)
				{
					this.UpdateDebugSectors();
				}
				if (this.DevelopmentMode.ShowGrid)
				{
					this.UpdateDebugGrid();
				}
			}
		}

		/// <summary>
		/// Reads the edited tiles back before the Tiles container is destroyed, because
		/// UpdateTileData takes its data from the very objects being removed. DestroyImmediate
		/// removes the container at once, so UpdateTiles creates a new one and Find won't return
		/// the old one.
		/// </summary>
		[ContextMenu("UpdateTilesOnly")]
		public void UpdateTilesOnly()
		{
			UpdateTileData();

			var tilesT = base.gameObject.transform.Find(TilesFolderName);
			UnityEngine.Object.DestroyImmediate(tilesT.gameObject);

			this.UpdateTiles();
		}

		/// <summary>
		/// Walks rows and then tiles in hierarchy order, keeping one running index across rows.
		/// Each tile's data is written into ChunkInnerData.Tiles at that index, so that list must
		/// already hold an entry for every tile.
		/// </summary>
		private void UpdateTileData()
		{
			var tilesT = base.gameObject.transform.Find(TilesFolderName);
			if (tilesT == null)
			{
				Log.ErrorFormat("UpdateTileData failed. {0} not found.", TilesFolderName);
				return;
			}

			var index = 0;
            foreach (Transform rowTransform in tilesT.transform)
			{
				foreach (Transform tileParent in rowTransform.transform)
				{
					var go = tileParent.gameObject;

					var view = go.GetComponent<ChunkTileView>();
					if (view == null)
					{
						Log.ErrorFormat("Tile object '{0}' does not have ChunkTileView attached. UpdateTileData failed.",
							rowTransform.name + go.name);
						return;
					}

					if (view.TileData == null)
					{
						// Rebuilds missing data from the last two characters of the object name: a
						// name ending in "07" gives id 7. Names of two characters or fewer keep id
						// 0, and non-digit endings make Convert.ToInt32 throw.
						var tileId = 0;
						if (go.name.Length > 2)
						{
							var s = go.name.Substring(go.name.Length - 2);
							tileId = Convert.ToInt32(s);
						}
						view.TileData = new ChunkTile
						{
							Id = tileId,
							SectorHeight = GetSectorHeightWithinTile(tileId),
						};
					}

					// Keeps any height change made by moving the tile in the editor; the fraction
					// of z is dropped.
					view.TileData.Z = (int)go.transform.localPosition.z;

					this._chunkInnerData.Tiles[index] = view.TileData;

					index++;
				}
			}
		}

		/// <summary>
		/// Uses the row count as the row width, so the grid is treated as square, and sizes the
		/// widget to match: 4 rows with TileSize 100 give 400 x 400.
		/// </summary>
		private void UpdateTiles()
		{
			if (this.Tiles == null || !this.Tiles.AotAny())
			{
				return;
			}

			var tilesContainer = AddGameObject(base.gameObject, TilesFolderName);

			var rowWidth = this.Tiles.Count;
			var widget = base.gameObject.GetComponent<UIWidget>();
			widget.SetDimensions(rowWidth * this.TileSize, rowWidth * this.TileSize);
			for (var i = 0; i < this.Tiles.Count; i++)
			{
				var row = this.Tiles[i].Row;
				for (var j = 0; j < row.Count; j++)
				{
					var tile = row[j];

					if (tile == null)
					{
						continue;
					}

					int index = i * rowWidth + j;

					var height = 0;
					// Height comes from loaded data when the index exists; otherwise the tile is
					// placed at Z 0.
					if (index < this._chunkInnerData.Tiles.Count)
					{
						var chunkTile = this._chunkInnerData.Tiles[index];
						height = chunkTile.Z;
					}

					var tileObj = tilesContainer.AddChildWithInit(tile); 
					// Centers the tile in its cell: with TileSize 100, rowWidth 4 and index 6, the
					// position is x = 50 + 100 * 2 = 250 and y = 50 + 100 * 1 = 150.
					tileObj.transform.localPosition = new Vector3(this.TileSize / 2 + this.TileSize * (index % rowWidth), this.TileSize / 2 + this.TileSize * (index / rowWidth), height);
					// Rotate tile 180 degrees around up vector
					tileObj.transform.Rotate(Vector3.up, 180);
	
					var tileView = tileObj.GetComponent<ChunkTileView>();

					if (tileView != null)
					{
						var id = 0;
						// With no TileData the prefab's DefaultId is used, so tiles placed by hand
						// still get an id.
						if (tileView.TileData == null)
							id = tileView.DefaultId;
						else
							id = tileView.TileData.Id;

						// A new ChunkTile is built with this tile's height and stored back at the
						// same index, or appended when the list is shorter. In the append case,
						// ChunkInnerData grows in grid order as tiles are built.
						tileView.TileData = new ChunkTile { Id = id, SectorHeight = GetSectorHeightWithinTile(id), Z = height };
						tileView.MapPosition = new MapPosStruct(index % rowWidth, index / rowWidth, 0);

						if (index < this._chunkInnerData.Tiles.Count)
						{
							_chunkInnerData.Tiles[index] = tileView.TileData;
						}
						else
						{
							_chunkInnerData.Tiles.Add(tileView.TileData);
						}
					}			
				}
			}
		}

        /// <summary>
        /// A shared cache lets repeated chunk loads reuse each loaded decor prefab instead of
        /// calling Resources.Load again.
        /// </summary>
        private void UpdateDecors(Dictionary<string, GameObject> cache = null)
        {
            var decorsContainer = AddGameObject(base.gameObject, DecorFolderName);

            foreach (var decor in this._chunkInnerData.Decors)
            {
                // Path example: id 3 gives "3dModels/MapX1/Decor/Decor_Crater_03". An id missing
                // from DecorsMap throws KeyNotFoundException.
                var key = string.Format("3dModels/MapX1/Decor/{0}_{1:D2}", DecorsMap[decor.Id], decor.Id);
                GameObject p;
                if (cache != null)
                {
                    if (!cache.TryGetValue(key, out p))
                        cache.Add(key, p = (GameObject)Resources.Load(key));
                }
                else
                    p = (GameObject)Resources.Load(key);

                var go = decorsContainer.AddChildWithInit(p);
                // Converts grid units to local units: with TileSize 100 and GridStep 4, X 6 maps
                // to 6 * 100 / 4 = 150.
                go.transform.localPosition = new Vector3(decor.X * TileSize / GridStep, decor.Y * TileSize / GridStep, decor.Z);
                go.transform.localScale = new Vector3(decor.ScaleX, decor.ScaleY, decor.ScaleZ);
            }
        }

        /// <summary>
        /// Makes the Decor container follow the animation flag: it is built without a cache when
        /// the flag is on and the container is missing, and removed when the flag is off. Destroy
        /// here is deferred to the end of the frame.
        /// </summary>
        public void UpdateAnimationState()
        {
            var tx = base.gameObject.transform.FindChild(DecorFolderName);
            if (IsDecorEnabled)
            {
                if (null == tx) // need to instantiate
                    UpdateDecors();
            }
            else
            {
                if (null != tx)
                    UnityEngine.Object.Destroy(tx.gameObject);
            }
        }

		/// <summary>
		/// Creates one empty marker per slot, named "Slot#" plus its index and placed with the same
		/// grid-to-local scaling as decor.
		/// </summary>
		private void UpdateSlots(string title, List<ChunkSlot> slots)
		{
			var slotsContainer = AddGameObject(base.gameObject, title);
			for (var i = 0; i < slots.Count; i++)
			{
				var slot = slots[i];

				var slotObj = AddGameObject(slotsContainer, "Slot#" + i);
				slotObj.transform.localPosition = new Vector3(slot.X * this.TileSize / this.GridStep, slot.Y * this.TileSize / this.GridStep, slot.Z);

				if (this.DevelopmentMode.Enabled)
				{
					var label = slotObj.AddComponent<UILabel>();
					label.overflowMethod = UILabel.Overflow.ResizeFreely;
					label.trueTypeFont = this.DevelopmentMode.Font;
					label.fontSize = 32;
					label.depth = 50;
					// The label text joins the container title and the object name, for example
					// "RaidsSlot#2".
					label.text = title + slotObj.name;
				}
			}
		}

		/// <summary>
		/// Draws ChunkSize * GridStep lines in each direction, spaced TileSize / GridStep apart
		/// (integer division). With TileSize 100, GridStep 4 and ChunkSize 4, there are 16 vertical
		/// lines at 0, 25, ..., 375, each 400 long.
		/// </summary>
		private void UpdateDebugGrid()
		{
			var gridContainer = AddGameObject(base.gameObject, DebugGridFolderName);

			var gridStep = this.TileSize / this.GridStep;
			var rowWidth = this.ChunkSize * this.GridStep;
			var parentLength = this.TileSize * this.ChunkSize;

			for (int i = 0; i < rowWidth; i++)
			{
				GameObject go = AddGameObject(gridContainer, "Line#" + i);
				
				var lr = go.AddComponent<LineRenderer>();
				float coef = gridStep * i;
				lr.useWorldSpace = false;
				// Debug only
				lr.SetWidth(.01f, .01f);
				lr.SetPosition(0, new Vector3(coef, 0, -102f));
				lr.SetPosition(1, new Vector3(coef, (float)parentLength, -102f));
			}

			for (int i = 0; i < rowWidth; i++)
			{
				GameObject go = AddGameObject(gridContainer, "Row#" + i);

				var lr = go.AddComponent<LineRenderer>();
				float coef = gridStep * i;
				lr.useWorldSpace = false;
				// Debug only
				lr.SetWidth(.01f, .01f);
				lr.SetPosition(0, new Vector3(0, coef, -144f));
				lr.SetPosition(1, new Vector3((float)parentLength, coef, -144f));
			}
		}

		/// <summary>
		/// Places (ChunkSize + 1) squared placeholders on tile corners, for example 25 when
		/// ChunkSize is 4.
		/// </summary>
		private void UpdateDebugSectors()
		{
			var sectorsContainer = AddGameObject(base.gameObject, DebugSectorsFolderName);

			var sectorsPerSide = ChunkSize + 1;
			var count = sectorsPerSide * sectorsPerSide;

			for (int i = 0; i < count; i++)
			{
				var go = sectorsContainer.AddChildWithInit(DevelopmentMode.SectorPlaceholder);
				go.name = "Sector#" + i;

				var remainderW = i % sectorsPerSide;
				var quotient = i / sectorsPerSide;
				// The extra last row and column reuse the edge tile's height: with ChunkSize 4, i
				// = 24 gives corner (4, 4), which is clamped to (3, 3) for the lookup but still
				// placed at (4 * TileSize, 4 * TileSize).
				var cX = remainderW >= ChunkSize ? remainderW - 1 : remainderW;
				var cY = quotient >= ChunkSize ? quotient - 1 : quotient;
				var sectorPos = new ElementPosition(this.GridStep);
				var chunkPos = new ElementPosition(this.GridStep);
				sectorPos.SetGridPosition(new MapPosStruct(cX, cY, 0));

				var height = GetSectorHeight(sectorPos, chunkPos, this.ChunkSize, this._chunkInnerData.Tiles);
				go.transform.localPosition = new Vector3(remainderW * TileSize, quotient * TileSize, height);
			}
		}

		/// <summary>
		/// The new object takes its parent's layer, and has zero local position and unit scale, so
		/// children line up with the chunk.
		/// </summary>
		private GameObject AddGameObject(GameObject parent, string title)
		{
			var go = new GameObject(title) { layer = parent.layer }; // automatically set children layers as parent
			go.transform.parent = parent.transform;
			go.transform.localPosition = Vector3.zero;
			go.transform.localScale = Vector3.one;

			return go;
		}

		// Only for development
		[ContextMenu("SaveChunkToFile")]
		public void SaveChunkToFile()
		{
			// Adds to an existing file or starts a new set. The set's sizes then replace this
			// component's values, so the grid-to-local conversions in the Save methods use the
			// sizes the file was written with.
			var mapChunks = LoadMapChunks();
			if (mapChunks == null)
			{
				mapChunks = new MapChunks
				{
					Chunks = new List<ChunkData>(),
					TileSize = this.TileSize,
					GridStep = this.GridStep,
					ChunkSize = this.ChunkSize
				};
			}

			this.TileSize = mapChunks.TileSize;
			this.GridStep = mapChunks.GridStep;
			this.ChunkSize = mapChunks.ChunkSize;

			var chunkData = new ChunkData {Tiles = new List<ChunkTile>()};
			// Replaces the chunk at ChunkId, or appends when ChunkId is out of range: with 3
			// chunks and ChunkId 7, the chunk is stored at index 3.
			var index = this.ChunkId < mapChunks.Chunks.Count ? this.ChunkId : -1;
			if (index == -1)
			{
				mapChunks.Chunks.Add(chunkData);
			}
			else
			{
				mapChunks.Chunks[index] = chunkData;
			}

			this.SaveTiles(chunkData);
			this.SaveDocor(chunkData);

			this.SaveEmitters(chunkData);
			this.SaveRaids(chunkData);
			this.SaveMines(chunkData);

			// FileMode.Create truncates the file, so the whole MapChunks set is written back each
			// time.
			using (var fs = new FileStream(this.SavePath, FileMode.Create, FileAccess.Write))
			{
				using (var writer = new StreamWriter(fs))
				{
					writer.Write(JsonMain.ToJsonStr(mapChunks, false));
				}
			}
		}

		/// <summary>
		/// Rebuilds ChunkInnerData.Tiles from the scene, adding the same ChunkTile objects to both
		/// lists. Children without ChunkTileView are skipped silently; children without TileData
		/// are logged and skipped.
		/// </summary>
		private void SaveTiles(ChunkData chunkData)
		{
			if (this.Tiles == null || !this.Tiles.AotAny())
			{
				return;
			}

			var tilesContainer = this.gameObject.transform.Find(TilesFolderName);

			this._chunkInnerData.Tiles.Clear();

            foreach (Transform rowTransform in tilesContainer.transform)
			{
				foreach (Transform go in rowTransform.transform)
				{
					var tileObj = go.gameObject;
					var tileView = tileObj.GetComponent<ChunkTileView>();
					if (tileView == null)
					{
						continue;
					}

					var tile = tileView.TileData;
					if (tile == null)
					{
						Log.Error("ChunkView has no TileData; Tiles were not saved; UpdateTileData first and retry again.");
						continue;
					}
					
					// Kick off height variations created by prefabs
					tile.Z = (int)tileObj.transform.localPosition.z;

					this._chunkInnerData.Tiles.Add(tile);
					chunkData.Tiles.Add(tile);
				}
			}
		}

        /// <summary>
        /// Skipped when decor is disabled, which leaves chunkData.Decor as it was constructed.
        /// </summary>
        private void SaveDocor(ChunkData chunkData)
        {
            if (!this.IsDecorEnabled)
            {
                return;
            }

            var decorsContainer = this.gameObject.transform.Find(DecorFolderName);

            chunkData.Decor = new List<ChunkDecor>();

            foreach (Transform go in decorsContainer)
            {
                // Expects each decor child name to end in a two-digit id, matching the {1:D2}
                // suffix in the resource key; any other ending makes Convert.ToInt32 throw.
                var s = go.gameObject.name.Substring(go.gameObject.name.Length - 2);
                var id = Convert.ToInt32(s);
                var pos = go.gameObject.transform.localPosition;
                var scale = go.gameObject.transform.localScale;

                chunkData.Decor.Add(new ChunkDecor
                {
                    Id = id,
                    X = (int) Math.Round(pos.x * this.GridStep / TileSize, 2),
                    Y = (int) Math.Round(pos.y * this.GridStep / TileSize, 2),
                    Z = (int) Math.Round(pos.z, 2),
                    ScaleX = (float) Math.Round(scale.x, 2),
                    ScaleY = (float) Math.Round(scale.y, 2),
                    ScaleZ = (float) Math.Round(scale.z, 2)
                });
            }
        }

		private void SaveEmitters(ChunkData chunkData)
		{
			var slotsContainer = this.gameObject.transform.Find(EmittersFolderName);
			// The list is always assigned, so a missing container saves an empty list.
			chunkData.Emitters = new List<ChunkSlot>();
			if (slotsContainer != null)
			{
				this.SaveSlots(slotsContainer.gameObject, chunkData.Emitters);
			}
		}

		private void SaveRaids(ChunkData chunkData)
		{
			var slotsContainer = this.gameObject.transform.Find(RaidsFolderName);
			chunkData.Raids = new List<ChunkSlot>();
			if (slotsContainer != null)
			{
				this.SaveSlots(slotsContainer.gameObject, chunkData.Raids);
			}
		}

		private void SaveMines(ChunkData chunkData)
		{
			var slotsContainer = this.gameObject.transform.Find(MinesFolderName);
			chunkData.Mines = new List<ChunkSlot>();
			if (slotsContainer != null)
			{
				this.SaveSlots(slotsContainer.gameObject, chunkData.Mines);
			}
		}

		/// <summary>
		/// Converts each marker's local position back to grid units and rounds to the nearest
		/// integer; Math.Round sends midpoints to the even integer.
		/// </summary>
		private void SaveSlots(GameObject slotsContainer, List<ChunkSlot> chunkSlots)
		{
			foreach (Transform go in slotsContainer.transform)
			{
				var pos = go.gameObject.transform.localPosition;
				chunkSlots.Add(new ChunkSlot
				{
					X = (int) Math.Round(pos.x * this.GridStep / this.TileSize, 0),
					Y = (int) Math.Round(pos.y * this.GridStep / this.TileSize, 0),
					Z = (int) Math.Round(pos.z, 0)
				});
			}
		}

		/// <summary>
		/// Returns null when no file exists at SavePath.
		/// </summary>
		private MapChunks LoadMapChunks()
		{
			if (!File.Exists(this.SavePath))
			{
				return null;
			}

			string p = string.Empty;
			using (var conf = new FileStream(this.SavePath, FileMode.Open, FileAccess.Read))
			{
				using (var reader = new StreamReader(conf))
				{
					p = reader.ReadToEnd();
				}
			}

			return JsonMain.FromJsonStr<MapChunks>(p, false);
		}

		[ContextMenu("LoadChunkFromFile")]
		public void LoadChunkFromFile()
		{
			var mapChunks = LoadMapChunks();

			if (mapChunks == null)
			{
				throw new FileNotFoundException("File not found: " + this.SavePath);
			}

			// ChunkId must be below the stored chunk count. Sizes are copied from the file before
			// LoadChunk, because UpdateTiles and UpdateDecors use them.
			var chunkData = this.ChunkId < mapChunks.Chunks.Count ? mapChunks.Chunks[this.ChunkId] : null;

			if (chunkData == null)
			{
				throw new Exception("Chunk with ChunkId = " + this.ChunkId + "has not been found.");
			}

			this.TileSize = mapChunks.TileSize;
			this.GridStep = mapChunks.GridStep;
			this.ChunkSize = mapChunks.ChunkSize;

			this.LoadChunk(chunkData);
		}

		public void LoadChunk(ChunkData chunkData, Dictionary<string, GameObject> cache = null)
		{
			this.FillUpTiles(chunkData, cache);
			this.UpdateChunk(cache);
		}

		/// <summary>
		/// Clears each list and refills it with Clone() results of the source entries; a null
		/// source list leaves the matching list empty.
		/// </summary>
		private void FillUpInnerData(ChunkData chunkData)
		{
			this._chunkInnerData.Decors.Clear();
			if (chunkData.Decor != null)
			{
				this._chunkInnerData.Decors.AddRange(chunkData.Decor.ConvertAll(d => d.Clone()));
			}
			this._chunkInnerData.Emitters.Clear();
			if (chunkData.Emitters != null)
			{
				this._chunkInnerData.Emitters.AddRange(chunkData.Emitters.ConvertAll(e => e.Clone()));
			}
			this._chunkInnerData.Raids.Clear();
			if (chunkData.Raids != null)
			{
				this._chunkInnerData.Raids.AddRange(chunkData.Raids.ConvertAll(r => r.Clone()));
			}
			this._chunkInnerData.Mines.Clear();
			if (chunkData.Mines != null)
			{
				this._chunkInnerData.Mines.AddRange(chunkData.Mines.ConvertAll(m => m.Clone()));
			}
		}

		/// <summary>
		/// Wraps the static data in a ChunkData carrying only Tiles and Decor. The slot lists in
		/// ChunkInnerData are then filled only from whatever that ChunkData holds for them.
		/// </summary>
		public void LoadChunk(StaticChunkData staticChunkData, Dictionary<string, GameObject> cache = null)
		{
			var chunkData = new ChunkData
			{
				Tiles = staticChunkData.Tiles,
				Decor = staticChunkData.Decor
				// Do not copy another fields from StaticChunkData to ChunkData
			};
			this.FillUpTiles(chunkData, cache);
			this.UpdateChunk(cache);
		}

		private void FillUpTiles(ChunkData chunkData, Dictionary<string, GameObject> cache = null)
		{
			if (chunkData == null)
			{
				throw new NullReferenceException("Json data is invalid!");
			}

			this.FillUpInnerData(chunkData);

			// The tile count must be a perfect square: 16 entries give 4 rows, and entry i goes to
			// row i / 4. With 17 entries, ps is 4 and entry 16 maps to row 4, which does not
			// exist, so the row indexer throws.
			var ps = (int) Math.Sqrt(chunkData.Tiles.Count);
			this.Tiles = new List<RowList>(ps);
			for (var j = 0; j < ps; j++)
			{
				this.Tiles.Add(new RowList { Row = new List<GameObject>() });
			}

			this._chunkInnerData.Tiles.Clear();

			int i = 0;
			int c = 0;
			while (i < chunkData.Tiles.Count)
			{
				ChunkTile tile = null;
				var k = i / ps;

				if (c < chunkData.Tiles.Count)
				{
					tile = chunkData.Tiles[c];
				}

				if (tile == null)
				{
					// chunkData.Tiles has fixed size
					// void tiles are presented by null
					this.Tiles[k].Row.Add(null);
					c++;
					i++;
					continue;
				}

				// Only non-null tiles are added to ChunkInnerData, while the Tiles grid keeps a
				// null in every void position.
				this._chunkInnerData.Tiles.Add(tile);

				// For example, id 7 loads "3dModels/MapX1/MapX1_plane07". TileData is then set on
				// the loaded prefab, so UpdateTiles can read each tile's id from it.
				var key = string.Format("3dModels/MapX1/MapX1_plane{0:D2}", tile.Id);
                GameObject p;
                if (cache != null)
                {
                    if (!cache.TryGetValue(key, out p))
                        cache.Add(key, p = (GameObject)Resources.Load(key));
                }
                else
                    p = (GameObject)Resources.Load(key);

				var v = p.GetComponent<ChunkTileView>();
				v.TileData = tile;

				this.Tiles[k].Row.Add(p);
				c++;
				i++;
			}
		}

		/// <summary>
		/// Gathers the children before destroying any, so the transform is not changed during its
		/// own enumeration.
		/// </summary>
		private void DestroyChildren()
		{
			var list = new List<GameObject>();
			foreach (Transform child in base.gameObject.transform)
			{
				list.Add(child.gameObject);
			}

			list.ForEach(UnityEngine.Object.DestroyImmediate);
		}
	}
}
