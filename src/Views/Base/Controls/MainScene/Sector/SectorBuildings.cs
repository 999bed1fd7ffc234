/*
 * Start first loads a passability grid from a text file and drops a marker object on every tenth
 * cell in both directions. It then creates one building object for each building in the user's
 * sector. Every placement goes through ToViewSpace, which maps grid cells onto an isometric layout
 * using two normalized axes, a 16-unit cell and a fixed offset; FromViewSpace inverts it.
 * CreateBuildingById records each building in _placedBuildings. Update then rewrites those
 * buildings' sprite names each frame and snaps any active building to the 16-unit grid.
 */
using Assets.Model.Base;
using Assets.Model.Base.Gameplay.Static;
using Assets.ViewModel.Base.Common.Contextes.Core;
using Assets.ViewModel.Base.Controls.MainScene.Sector.Buildings;
using Assets.Views.Base.Common.Binding.Core;
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;

namespace Assets.Views.Base.Controls.MainScene.Sector
{
    public class SectorBuildings : MonoBehaviour
    {
        /// <summary>
        /// Keeps the sprite together with its type id so Update can reapply the sprite name. Sprite
        /// is a component reference, so assigning through a foreach copy of the struct still
        /// reaches the real sprite.
        /// </summary>
        private struct PlacedBuilding
        {
            public Int32 BuildingId;
            public UISprite Sprite;
        }

        private const int CellSize = 16;
        /// <summary>
        /// FromViewSpace divides by CellSizeX and CellSizeY, while ToViewSpace multiplies by
        /// CellSize. The round trip only holds while all three are equal.
        /// </summary>
        private const int CellSizeX = 16;
        private const int CellSizeY = 16;
        private const int OffsetX = 0;
        /// <summary>
        /// Added in ToViewSpace and subtracted in FromViewSpace, so cell (0,0) sits at view
        /// position (0, 2100).
        /// </summary>
        private const int OffsetY = 2100;
        public GameObject BuildingPrefab;
        public GameObject CellPrefab;

        private int _width;
        private int _height;
        /// <summary>
        /// Passability values indexed [column, row] and sized from the file header; this stays null
        /// until LoadPassability runs.
        /// </summary>
        private Int32[,] _cells;

        private List<PlacedBuilding> _placedBuildings = new List<PlacedBuilding>();

        private GameObject _activeBuilding;

        /// <summary>
        /// (2,-1) normalized is about (0.894, -0.447), and the Y axis is about (-0.894, -0.447).
        /// Raising x moves right and down, raising y moves left and down, which gives a 2:1
        /// isometric diamond.
        /// </summary>
        private readonly Vector2 _axisX = new Vector2(2f, -1f).normalized;
        private readonly Vector2 _axisY = new Vector2(-2f, -1f).normalized;

        private void Update()
        {
            foreach (var placedBuilding in _placedBuildings)
            {
                // The sprite name is rebuilt from the type id on every frame, e.g. type 12 gives
                // "b_12".
                placedBuilding.Sprite.spriteName = "b_" + placedBuilding.BuildingId;
            }

            if (_activeBuilding == null)
            {
                return;
            }

            var activePos = _activeBuilding.transform.localPosition;
            // Math.Floor rounds toward negative infinity. So 37.5 snaps to 32 (2 × 16), and -5
            // snaps to -16 rather than 0.
            activePos.x = (float)Math.Floor(activePos.x / CellSize) * CellSize;
            activePos.y = (float)Math.Floor(activePos.y / CellSize) * CellSize;

            _activeBuilding.transform.localPosition = activePos;
        }

        // Use this for initialization
        private void Start()
        {
            // The path is relative and opened through System.IO, so it resolves against the
            // process working directory. Markers are created here, before any building.
            LoadPassability("Assets/ResourcesStatic/Sector/sector_passability1.txt");

            // The using block disposes the user context once every building has been created.
            using (var context = AppModel.ReadUser())
            {
                foreach (var building in context.Sector.Buildings)
                {
                    CreateBuildingById(building.TypeId, building.GraphicsInfo.X,
                                       building.GraphicsInfo.Y, building.GraphicsInfo.IsMirrored, building.Id);
                }
            }
        }

        /// <summary>
        /// Instantiates the prefab and sets its sprite name from the type id. It attaches a freshly
        /// enabled SectorBuildingInfoContext and records the building for Update. It then parents
        /// and positions the object, using the anchor offsets of the type's level-1 graphics entry.
        /// </summary>
        private GameObject CreateBuildingById(Int32 typeId, int x, int y, bool flipped, long id = -1)
        {
            var go = Instantiate(BuildingPrefab) as GameObject;

            var objectType = StaticData.GetObjectType(typeId);
            var levelInfo = objectType.GraphicsInfo.LevelDictionary[1];

            var sprite = go.GetComponent<UISprite>();
            if (sprite != null)
            {
                sprite.spriteName = "b_" + typeId;
            }

            // Reuses a data-context component already on the prefab, and only adds one when none
            // exists.
            var nguiItemDataContext = go.GetComponent<NguiItemDataContext>() ??
                                      go.AddComponent<NguiItemDataContext>();
            var sectorBuildingInfoContext = new SectorBuildingInfoContext();
            nguiItemDataContext.SetContext(sectorBuildingInfoContext);
            ((IContext)sectorBuildingInfoContext).Enable();

            _placedBuildings.Add(new PlacedBuilding
            {
                Sprite = sprite,
                BuildingId = typeId
            });

            // A negative x scale mirrors the object horizontally. CalculatePosition receives the
            // same flag so the anchor bias mirrors with it.
            var scale = (flipped ? -1 : 1);
            // The parent is set first so that localPosition is measured in this sector's space.
            go.transform.parent = transform;
            go.transform.localPosition = CalculatePosition(x, y, levelInfo.OffsetX, levelInfo.OffsetY, flipped);
            go.transform.localScale = new Vector3(scale, 1, 1);
            return go;
        }

        public Vector2 ToViewSpace(int x, int y)
        {
            // Cell (1,0) gives 16 × (0.894, -0.447) + (0, 2100), which is about (14.3, 2092.8).
            var pos = _axisX * x * CellSize + _axisY * y * CellSize + new Vector2(OffsetX, OffsetY);
            return pos;
        }

        /// <summary>
        /// Reverses ToViewSpace and returns fractional cells without rounding; z is ignored. Here
        /// xx ≈ 0.894 and yy ≈ 0.447. For (14.3, 2092.8), n ≈ (0.894, -0.447), so y = 0.5 - 0.5 = 0
        /// and x = 0 + 1 = 1.
        /// </summary>
        public Vector2 FromViewSpace(Vector3 position)
        {
            var newPosition = new Vector2(position.x, position.y);
            newPosition -= new Vector2(OffsetX, OffsetY);
            newPosition.x /= CellSizeX;
            newPosition.y /= CellSizeY;
            var xx = Math.Abs(_axisX.x);
            var yy = Math.Abs(_axisY.y);

            var y = -newPosition.y / (yy * 2) - newPosition.x / (xx * 2);
            var x = -y - newPosition.y / yy;
            return new Vector2(x, y);
        }

        private Vector3 CalculatePosition(int cellX, int cellY, int? anchorPointX, int? anchorPointY, bool flipped)
        {
            // Anchor values are in thousandths, so 250 shifts the result by 0.25 units; a null
            // anchor means no shift.
            var biasX = anchorPointX.HasValue ? anchorPointX.Value / 1000f : 0;
            var biasY = anchorPointY.HasValue ? anchorPointY.Value / 1000f : 0;

            var pos = ToViewSpace(cellX, cellY);

            // When flipped, the horizontal bias is added instead of subtracted, so the anchor
            // mirrors along with the sprite.
            return new Vector3(pos.x - biasX * (flipped ? -1 : 1), pos.y - biasY, 0);
        }

        private void LoadPassability(String fileName)
        {
            // The whole file is read and split on '\n'. A trailing '\r' from CRLF lines still
            // parses, because Int32.Parse accepts trailing whitespace by default.
            var sr = File.OpenText(fileName);
            var input = sr.ReadToEnd();
            var lines = input.Split('\n');
            sr.Close();

            // The first line must hold "width height". At least height rows must follow, each with
            // at least width space-separated integers; otherwise indexing or parsing throws.
            var widthHeight = lines[0].Split(' ');
            _width = Int32.Parse(widthHeight[0]);
            _height = Int32.Parse(widthHeight[1]);
            _cells = new Int32[_width, _height];

            for (var j = 0; j < _height; ++j)
            {
                var ss = lines[j + 1].Split(' ');

                for (var i = 0; i < _width; ++i)
                {
                    _cells[i, j] = Int32.Parse(ss[i]);

                    // Only cells whose column and row are both multiples of 10 get a marker. A
                    // 100×100 grid gets 10×10 = 100 markers, at cells 0, 10, …, 90.
                    if (i % 10 == 0 && j % 10 == 0)
                    {
                        var cell = Instantiate(CellPrefab) as GameObject;
                        cell.transform.parent = transform;
                        cell.transform.localPosition = CalculatePosition(i, j, 0, 0, false);
                        cell.transform.localScale = new Vector3(1, 1, 1);
                        var w = cell.GetComponent<UIWidget>();
                        if (w != null)
                        {
                            // The marker is sized to match the 16-unit cell.
                            w.width = w.height = 16;
                        }
                    }
                }
            }
        }
    }
}
