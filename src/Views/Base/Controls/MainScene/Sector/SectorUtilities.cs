/*
 * Sector grid helpers. They cover rectangle overlap of building footprints, the cell passability
 * each building type needs, checks of a footprint against a passability grid and against placed
 * buildings, a spiral search for a fitting spot, a debug texture painter, and conversion between
 * cell coordinates and the isometric view plane. A footprint is a corner position plus width and
 * height; a flipped position swaps width and height everywhere. Grids are indexed [x, y].
 */
using System.Collections.Generic;
using UnityEngine;
using Assets.ViewModel.Base.Controls.MainScene.Sector;
using Assets.Model.Base.Gameplay.Common.SceneObjectTypes;
using Assets.ViewModel.Base.Controls.MainScene.Sector.Buildings;
using Assets.Model.Base.Gameplay.Static;

namespace Assets.Views.Base.Controls.MainScene.Sector
{
    public class SectorUtilities
    {
        /// <summary>
        /// View-space point of cell (0, 0): ToViewSpace adds it and FromViewSpace subtracts it.
        /// </summary>
        private const int OffsetX = 6;
        private const int OffsetY = 2050;

        /// <summary>
        /// Pixels painted by MarkBuildingOnDebugTexture, each with its earlier colour, so the next
        /// call can restore them before painting again. The list is static and shared by all calls.
        /// </summary>
        private static readonly List<pixel> history = new List<pixel>();
        /// <summary>
        /// The isometric axes are about (0.894, -0.447) and (-0.894, -0.447), so one cell step
        /// along either axis moves CellSize view units diagonally downward.
        /// </summary>
        private static readonly Vector2 AxisX = new Vector2(2f, -1f).normalized;
        private static readonly Vector2 AxisY = new Vector2(-2f, -1f).normalized;

        public static readonly float CellSize = 15.6f;
        public static readonly float CellHypotenuse = 18f;

        public enum PassabilityType
        {
            YouShallNotPass = 0,
            AntMan = 1,
            Turrets = 2,
            Walls = 3,
            NormalBuildings = 4,
            TreasureChest = 5
        }

        public enum SpiralDirection
        {
            Up,
            Right,
            Down,
            Left
        }
        public class pixel
        {
            public int X;
            public int Y;
            public Color C;

            public pixel(int x, int y, Color c)
            {
                X = x;
                Y = y;
                C = c;
            }
        }

        /// <summary>
        /// A simple AABB collision check
        /// </summary>
        /// <param name="posA">Position of building A</param>
        /// <param name="widthA">Width of building A</param>
        /// <param name="heightA">Height of building A</param>
        /// <param name="posB">Position of building B</param>
        /// <param name="widthB">Width of building B</param>
        /// <param name="heightB">Height of building B</param>
        /// <returns>True if A and B collide</returns>
        public static bool Collides(SectorBuildingPos posA, int widthA, int heightA, SectorBuildingPos posB, int widthB, int heightB)
        {
            if (posA.Flipped) { int tmp = widthA; widthA = heightA; heightA = tmp; }
            if (posB.Flipped) { int tmp = widthB; widthB = heightB; heightB = tmp; }

            // Edges are half-open. A at X 0 with width 2 covers 0 and 1, so B at X 2 gives 0 + 2
            // <= 2 and does not collide. Footprints that only touch never overlap.
            return !(posA.X + widthA <= posB.X ||
                     posB.X + widthB <= posA.X ||
                     posA.Y + heightA <= posB.Y ||
                     posB.Y + heightB <= posA.Y);
        }

        public static bool BuildingHasDeletableType(int sotypeId)
        {
            SceneObjectType type = StaticData.GetObjectType(sotypeId);
            return type.BuildingInfo.IsDecor || type.BuildingInfo.IsDefensive;
        }

        public static PassabilityType GetNeededCellPassabilityType(int sotypeId)
        {
            SceneObjectType type = StaticData.GetObjectType(sotypeId);

            // Order matters: these four flags win over IsResource and IsDefensive, so a type with
            // any of them needs NormalBuildings cells.
            bool canTouchOtherBuildings = type.BuildingInfo.IsAdministrative ||
                                          type.BuildingInfo.IsDecor ||
                                          type.BuildingInfo.IsFunctional ||
                                          type.BuildingInfo.IsMilitary;

            if (canTouchOtherBuildings)
            {
                return PassabilityType.NormalBuildings;
            }

            // Resource types need NormalBuildings cells, except the four listed ids, which need
            // YouShallNotPass.
            if (type.BuildingInfo.IsResource)
            {
                if (sotypeId == BuildingTypeId.BuildingIdUraniumMine || sotypeId == BuildingTypeId.BuildingIdTitaniumShaft || sotypeId == BuildingTypeId.BuildingIdUraniumOre || sotypeId == BuildingTypeId.BuildingIdTitaniumOre)
                {
                    return PassabilityType.YouShallNotPass;
                }
                return PassabilityType.NormalBuildings;
            }

            // Defensive types map by id: the wall to Walls, gun turrets and detectors to Turrets,
            // the gate to YouShallNotPass, and any other to NormalBuildings. This method never
            // returns AntMan or TreasureChest.
            if (type.BuildingInfo.IsDefensive)
            {
                if (sotypeId == BuildingTypeId.BuildingIdWallLevel1)
                {
                    return PassabilityType.Walls;
                }
                if (sotypeId == BuildingTypeId.BuildingIdGunTurrets || sotypeId == BuildingTypeId.BuildingIdDetectors)
                {
                    return PassabilityType.Turrets;
                }
                if (sotypeId == BuildingTypeId.BuildingIdWallLevel1Gate)
                {
                    return PassabilityType.YouShallNotPass;
                }

                return PassabilityType.NormalBuildings;
            }

            // Dont pass
            return PassabilityType.YouShallNotPass;
        }

        /// <summary>
        /// Check if building collides another one
        /// </summary>
        public static bool CheckForFreeCells(SectorBuildingPos position, int width, int height, PassabilityType passabilityType, PassabilityType[,] cells)
        {
            int cellsSizeX = cells.GetLength(0);
            int cellsSizeY = cells.GetLength(1);

            if (position.Flipped) { int tmp = width; width = height; height = tmp; }
            // Every covered cell must hold exactly the wanted passability. Coordinates outside the
            // grid fail the check.
            for (int x = position.X; x < position.X + width; x++)
            {
                for (int y = position.Y; y < position.Y + height; y++)
                {
                    if (x < 0 || x >= cellsSizeX || y < 0 || y >= cellsSizeY)
                    {
                        return false;
                    }
                    if (cells[x, y] != passabilityType)
                    {
                        return false;
                    }
                }
            }

            return true;
        }

        /// <summary>
        /// Check if temporary building overlapse with current buildings
        /// </summary>
        public static bool CheckForOverlapBuildings(SectorBuildingPos position, int width, int height, List<SectorBuildingContext> buildings)
        {
            // With no building list there is nothing to overlap, so the spot counts as free.
            if (buildings == null)
            {
                return true;
            }

            foreach (var building in buildings)
            {
                // Each building is tested at its TemporaryPosition with its own width and height,
                // and the first collision ends the check with false.
                var buildingInfo = building.Context.Value.Building.Value;
                if (Collides(position, width, height, buildingInfo.TemporaryPosition, buildingInfo.Width, buildingInfo.Height))
                {
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// Walks outward from a start cell along a square spiral and returns the first position
        /// that passes both CheckForFreeCells and CheckForOverlapBuildings. The start cell itself
        /// is never tested, because each step moves before it checks. If nothing fits, one of three
        /// fallbacks is returned without a check: (0, 0) once a leg grows past twice the X size,
        /// (x, y, flipped) once a leg reaches a nonzero range, or the grid centre when the budget
        /// runs out.
        /// </summary>
        public static SectorBuildingPos FindFreePosition(PassabilityType passType, int width, int height,
            PassabilityType[,] cells, List<SectorBuildingContext> buildings, int x = 0, int y = 0, bool flipped = false, int range = 0)
        {
            int cellsSizeX = cells.GetLength(0);
            int cellsSizeY = cells.GetLength(1);

            int len = 0;

            // The budget counts spiral legs, not cells. A 40 x 40 grid with a 3 x 3 footprint
            // gives 1600 - (120 + 120) = 1360, and the pre-decrement allows 1359 legs. A budget of
            // 1 or less skips the loop.
            int loopsCounter = cells.Length - (cellsSizeX * width + cellsSizeY * height);

            var position = new SectorBuildingPos(cellsSizeX >> 1, cellsSizeY >> 1, flipped);
            // The given start is used only when both coordinates are nonzero; a start on row or
            // column 0 falls back to the grid centre.
            if (x != 0 && y != 0)
            {
                position.X = x;
                position.Y = y;
            }
            var dir = SpiralDirection.Up;
            while (--loopsCounter > 0)
            {
                // Leg length grows on Up and Down only, giving legs of 1, 1, 2, 2, 3, 3 cells and
                // so on. From (20, 20): Up to (19, 20), Right to (19, 21), Down to (20, 21) and
                // (21, 21), Left to (21, 20) and (21, 19).
                if (dir == SpiralDirection.Up || dir == SpiralDirection.Down)
                {
                    len = len + 1;
                }

                // Error - there isn't free place
                if (len > cellsSizeX * 2) {
                    return new SectorBuildingPos(0, 0);
                }
                for (int i = 0; i < len; i++)
                {
                    switch (dir)
                    {
                        case SpiralDirection.Up:
                            position.X -= 1;
                            break;
                        case SpiralDirection.Right:
                            position.Y += 1;
                            break;
                        case SpiralDirection.Down:
                            position.X += 1;
                            break;
                        case SpiralDirection.Left:
                            position.Y -= 1;
                            break;
                    }

                    if (CheckForFreeCells(position, width, height, passType, cells) && CheckForOverlapBuildings(position, width, height, buildings))
                    {
                        // Found!
                        return position;
                    }
                }

                dir = (SpiralDirection)((int)(dir) + 1);
                if ((int)dir > (int)SpiralDirection.Left)
                {
                    dir = SpiralDirection.Up;
                }

                // This is checked only after a whole leg, so the search ends once a completed leg
                // is at least range cells long. The fallback uses the raw x and y even when they
                // were zero.
                if (range != 0 && len >= range)
                {
                    return new SectorBuildingPos(x, y, flipped);
                }
            }

            return new SectorBuildingPos(cellsSizeX >> 1, cellsSizeY >> 1);
        }

        /// <summary>
        /// Modify texture for debug purpose
        /// </summary>
        public static void MarkBuildingOnDebugTexture(SectorBuildingContext building, bool canBiuld)
        {
            // The texture is looked up again on every call; without a match nothing is painted.
            var debugTexture = GetDebugPassabilityTexture();

            if (debugTexture)
            {
                SectorBuildingPos pos = building.Context.Value.Building.Value.TemporaryPosition;
                int width = building.Context.Value.Building.Value.Width;
                int height = building.Context.Value.Building.Value.Height;

                if (pos.Flipped) { int tmp = width; width = height; height = tmp; }
                // Every pixel recorded by earlier calls first gets back its saved colour, which
                // clears the previous marking.
                foreach (var histPix in history)
                {
                    debugTexture.SetPixel(histPix.X, histPix.Y, histPix.C);
                }

                for (int x = pos.X; x < pos.X + width; x++)
                {
                    for (int y = pos.Y; y < pos.Y + height; y++)
                    {
                        // Cells map to pixels with the axes swapped and mirrored: cell (x, y)
                        // lands at pixel (width - y, height - x).
                        int cx = debugTexture.width - y;
                        int cy = debugTexture.height - x;
                        history.Add(new pixel(cx, cy, debugTexture.GetPixel(cx, cy)));
                        debugTexture.SetPixel(cx, cy, canBiuld ? Color.green : Color.red);
                    }
                }

                int cx1 = debugTexture.width - pos.Y;
                int cy1 = debugTexture.height - pos.X;
                // White marks the footprint's corner cell. For a non-empty footprint the loop
                // above has already recorded that pixel, so the next call restores it too.
                debugTexture.SetPixel(cx1, cy1, new Color(1f, 1f, 1f));

                debugTexture.Apply();
            }
        }

        /// <summary>
        /// Find in resources debug table with passabilities
        /// </summary>
        public static Texture2D GetDebugPassabilityTexture()
        {
            Texture2D debugTexture = null;
            // FindObjectsOfTypeAll also returns loaded textures that no scene uses. The first one
            // whose name contains the marker is taken, or null if none does.
            Texture2D[] allTextures = Resources.FindObjectsOfTypeAll<Texture2D>();
            foreach (Texture2D texture in allTextures)
            {
                if (texture.name.Contains("TDRu_sector_editHighlight"))
                {
                    debugTexture = texture;
                    break;
                }
            }

            return debugTexture;
        }

        public static void ResetDebugPassabilityTexture(PassabilityType[,] cells)
        {
        }

        /// <summary>
        /// Check if a single cell is fit for SOtype
        /// </summary>
        public static bool CheckPassabilityFit(SectorBuildingPos position, int width, int height, int sotId, PassabilityType[,] cells)
        {
            // Without a grid nothing can fit. Only the grid is checked here; other buildings are
            // not considered.
            if (cells == null)
            {
                return false;
            }

            PassabilityType neededPassType = GetNeededCellPassabilityType(sotId);

            return CheckForFreeCells(position, width, height, neededPassType, cells);
        }

        /// <summary>
        /// Translate from sector space to view space
        /// </summary>
        public static Vector2 ToViewSpace(int x, int y)
        {
            // Example: cell (1, 0) gives 15.6 * (0.894, -0.447) + (6, 2050), which is about
            // (19.95, 2043.02).
            Vector2 res = (AxisX * x * CellSize + AxisY * y * CellSize) + new Vector2(OffsetX, OffsetY);
            return res;
        }

        /// <summary>
        /// Translate from view space to sector space
        /// </summary>
        public static Vector2 FromViewSpace(Vector3 position)
        {
            var p = new Vector2(position.x, position.y);
            p -= new Vector2(OffsetX, OffsetY);
            p.x /= CellSize;
            p.y /= CellSize;

            // This inverts ToViewSpace. With D = 2/sqrt 5 and E = 1/sqrt 5, cell (x, y) gives p.x
            // = D(x - y) and p.y = -E(x + y), solved below for y and then x. Example: (19.95,
            // 2043.02) gives p of about (0.894, -0.447), so y = -(-0.5 + 0.5) = 0 and x = 1.
            // Results are fractional.
            float D = Mathf.Abs(SectorUtilities.AxisX.x);
            float E = Mathf.Abs(SectorUtilities.AxisY.y);
            float y = -(p.y / (E * 2) + p.x / (D * 2));
            float x = -y - p.y / E;
            return new Vector2(x, y);
        }

        public static Vector3 CalculatePosition(int cellX, int cellY, int? offsetX, int? offsetY, bool flipped)
        {
            var pos = ToViewSpace(cellX, cellY);
            return new Vector3(pos.x, pos.y);
        }
    }
}
