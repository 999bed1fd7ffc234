/*
 * Static helpers for global-map visuals. They build sprite names for sectors, raid locations and
 * mines, find the global-map atlas that holds each name, and assign the atlas and name to a
 * UISprite. The offset helpers shift an image inside a 300-unit cell by an amount derived from its
 * map coordinate through a linear congruential step. The same position and image size therefore
 * always give the same offset. GetRandomTileIndex works differently: it steps a shared static
 * counter, so its result depends on how many calls came before.
 */
using System;
using System.Collections.Generic;
using Assets.Model.Base.Gameplay.Locations.Mines;
using Assets.Views.Controls.Helpers;
using Assets.ViewModel.Base.Controls.MainScene.Map;
using UnityEngine;

namespace Assets.Views.Controls.MainScene.Map
{
    public static class GlobalMapUtils
    {
        /// <summary>
        /// GetOffset spreads images within this cell width, so image sizes must stay below it.
        /// </summary>
        public const Int32 CellSize = 300;
        public const Int32 MapTowerCellSize = 10;
        public const Int32 EmptySpaceSize = 3;
        public const Int32 MapBlockSize = 30;

        /// <summary>
        /// This counter is shared by every caller of GetRandomTileIndex.
        /// </summary>
        private static int _cnt = 0;

        public static readonly List<MapPosStruct> EmptinessPositions = new List<MapPosStruct>
                                                                       {
                                                                           new MapPosStruct(5, 19, 0), new MapPosStruct(8, 4, 0), new MapPosStruct(12, 12, 0),
                                                                           new MapPosStruct(17, 25, 0), new MapPosStruct(21, 15, 0), new MapPosStruct(23, 7, 0)
                                                                       };

        public static Int32 GetEmptinessId(Int32 index)
        {
            // Cycles 0, 1, 2, so index 4 gives 1. A negative index gives a non-positive result,
            // e.g. -1 gives -1, because C# remainder takes the dividend's sign.
            return index % 3;
        }

        public static UInt32 GetSimplePseudoRandom(UInt32 seed, Int32 max)
        {
            // uint arithmetic wraps modulo 2^32 in the default unchecked context. Dividing by
            // 65536 then drops the low 16 bits, e.g. seed 1 gives 1103527590, then 16838.
            UInt32 x = seed * 1103515245 + 12345;
            // The Int64 cast makes the remainder signed 64-bit, giving 0 to max-1 for a positive
            // max; seed 1 with max 100 gives 38. A max of zero throws DivideByZeroException.
            return (UInt32)((Int64)(x / 65536) % max);
        }

        public static Int32 GetRandomTileIndex(MapPosStruct pos, Int32 tileCount)
        {
            // The counter runs 1 through 101, then resets to -1 and increments to 0, which returns
            // 2. After that the cycle starts again at 1.
            if (_cnt > 100)
                _cnt = -1;

            _cnt++;

            // Tests run in order, so 15 gives 2 because the 3 check wins. 26 gives 4 (a multiple
            // of 13, even), 13 gives 5, 2 gives 0 and 1 gives 1.
            if (_cnt % 3 == 0)
                return 2;
            if (_cnt % 5 == 0)
                return 3;
            if (_cnt % 13 == 0)
                return _cnt % 2 == 0 ? 4 : 5;

            return _cnt % 2 == 0 ? 0 : 1;
        }

        public static Vector2 GetSpriteSize(String spriteName)
        {
            UISpriteData sprite = GetSpriteDataForSprite(spriteName);
            if (sprite == null)
            {
                // A missing sprite yields a zero size, so the offset helpers then treat the image
                // as 0×0.
                return Vector2.zero;
            }

            var atlasSize = new Vector2(sprite.width, sprite.height);
            return atlasSize;
        }

        public static String GetRaidLocationSpriteName(Boolean isDestroyed, int id, Boolean storyMission = false, Boolean attacking = true)
        {
            // Ids up to 9 get a leading zero: 7 gives "gm_rl_07_b" and 12 gives "gm_rl_12_b".
            string spriteName = "gm_rl_" + (id > 9 ? string.Empty : "0") + id + "_b";
            return spriteName;
        }

        public static String GetSectorSpriteName(GlobalMapSectorsHelper.SectorSkins sectorSkin)
        {
            return GlobalSpriteNamesList.GetIconsNames(GlobalSpriteNamesList.IconsListType.SectorSkins)[(Int32)sectorSkin];
        }

        public static String GetMineLocationSpriteName(MineKindId kindId, Int32 level)
        {
            // Only Biochips uses the level, adding level-1 to its base index, so level 3 reads
            // base+2. Every other kind uses its own index.
            return GlobalSpriteNamesList.GetIconsNames(GlobalSpriteNamesList.IconsListType.Locations)[
                (Int32)kindId + ((kindId == MineKindId.Biochips) ? level - 1 : 0)];
        }

        public static UIAtlas GetMapAtlasForSprite(String spriteName)
        {
            return AtlasHolderBehavior.GetHolderByType(AtlasHolderBehavior.AtlasTypes.GlobalMap).GetAtlas(spriteName);
        }

        public static UISpriteData GetSpriteDataForSprite(String spriteName)
        {
            return AtlasHolderBehavior.GetHolderByType(AtlasHolderBehavior.AtlasTypes.GlobalMap).GetSpriteData(spriteName);
        }

        public static void SetSectorSprite(UISprite target, GlobalMapSectorsHelper.SectorSkins skinId)
        {
            String spriteName = GetSectorSpriteName(skinId);
            // Each Set*Sprite helper builds the name, picks the global-map atlas holding it, and
            // assigns that atlas and name to the target.
            target.atlas = GetMapAtlasForSprite(spriteName);
            target.spriteName = spriteName;
        }

        public static void SetRaidLocationSprite(UISprite target, Boolean isDestroyed, int id, Boolean storyMission = false, Boolean attacking = true)
        {
            String spriteName = GetRaidLocationSpriteName(isDestroyed, id, storyMission, attacking);
            target.atlas = GetMapAtlasForSprite(spriteName);
            target.spriteName = spriteName;
        }

        public static void SetMineLocationSprite(UISprite target, MineKindId kind, Int32 level)
        {
            String spriteName = GetMineLocationSpriteName(kind, level);
            target.atlas = GetMapAtlasForSprite(spriteName);
            target.spriteName = spriteName;
        }

        public static Int32 GetOffset(Int32 pos, Int32 dim)
        {
            // diff is the free space left in the cell, delta falls in [0, diff), and res lands in
            // (-diff/2, diff/2]. For pos 1 and dim 200, diff is 100 and delta is 38, so res = 50 -
            // 38 = 12. A dim of exactly 300 makes the modulo divide by zero.
            var diff = CellSize - dim;
            var delta = (Int32)GetSimplePseudoRandom((UInt32)pos, diff);
            var res = diff / 2 - delta;
            return res;
        }

        public static Vector2 GetSectorOffset(MapPosStruct mapPos, GlobalMapSectorsHelper.SectorSkins sectorSkin)
        {
            var imageSize = GetSpriteSize(GetSectorSpriteName(sectorSkin));
            // The X offset is seeded only by X and the Y offset only by Y, so positions sharing a
            // column share a horizontal shift.
            var res = new Vector2(GetOffset(mapPos.X, (int)imageSize.x), GetOffset(mapPos.Y, (int)imageSize.y));
            return res;
        }

        public static Vector2 GetRaidLocationOffset(MapPosStruct mapPos, Boolean isDestroyed, Int32 typeId, Boolean isStory = false, Boolean isAttacking = false)
        {
            var imageSize = GetSpriteSize(GetRaidLocationSpriteName(isDestroyed, typeId, isStory, isAttacking));
            var res = new Vector2(GetOffset(mapPos.X, (int)imageSize.x), GetOffset(mapPos.Y, (int)imageSize.y));
            return res;
        }

        public static Vector2 GetLocationOffset(MapPosStruct mapPos, MineKindId kindId, Int32 level)
        {
            String spriteName = GetMineLocationSpriteName(kindId, level);
            // A null name yields a zero offset instead of a size lookup.
            if (spriteName == null)
            {
                return new Vector2();
            }
            var imageSize = GetSpriteSize(spriteName);
            var res = new Vector2(GetOffset(mapPos.X, (int)imageSize.x), GetOffset(mapPos.Y, (int)imageSize.y));
            return res;
        }

        public static Vector2 GetTowerOffset(MapPosStruct mapPost, Int32 level)
        {
            // Towers always get a zero offset, whatever their position or level.
            return Vector2.zero;
        }
    }
}
