/*
 * Static helpers for the global map pick sprite names for raid and mine locations and assign them,
 * with their atlas, to UI sprites. They also derive pixel offsets within a cell. Each offset comes
 * from a seeded pseudo-random function of the grid coordinate and the sprite's atlas size, so a
 * given position and sprite always get the same placement inside a CellSize cell.
 */
using System.Collections.Generic;
using Assets.Model.Base.Gameplay.Locations.Mines;
using Assets.ViewModel.Base.Controls.MainScene.Map;
using Assets.Views.Base.Common.Misc;
using Assets.Views.Controls.Helpers;
using UnityEngine;

namespace Assets.Views.Base.Controls.MainScene.Map
{
    public static class GlobalMapUtils
    {
        public const int CellSize = 300;
        public const int MapTowerCellSize = 10;
        public const int EmptySpaceSize = 3;
        public const int MapBlockSize = 30;
        private static int _cnt;

        public static readonly List<MapPosStruct> EmptinessPositions = new List<MapPosStruct> {
           new MapPosStruct  (  5 , 19  ) ,
           new MapPosStruct  (  8 , 4  ) ,
           new MapPosStruct  ( 12 , 12 ) ,
           new MapPosStruct  ( 17 , 25 ) ,
           new MapPosStruct  ( 21 , 15  ) ,
           new MapPosStruct  ( 23 , 7   ) ,
        };


        public static int GetEmptinessId(int index)
        {
            // Maps an index onto 0..2 by remainder; a negative index gives a negative id.
            return index % EmptySpaceSize;
        }

        public static uint GetSimplePseudoRandom(uint seed, int max)
        {
            // Unsigned arithmetic wraps modulo 2^32, and dividing by 65536 drops the low 16 bits
            // before the remainder is taken. max must be non-zero, or the modulo throws.
            var val = seed * 1103515245 + 12345;
            return (uint)((val / 65536) % max);
        }

        public static int GetRandomTileIndex(MapPosStruct pos, int tileCount)
        {
            // The arguments are not read. The result comes from a shared static counter, so it
            // depends on call order: the counter runs 1..101, then restarts at 0.
            if (_cnt > 100)
            {
                _cnt = -1;
            }
            _cnt++;

            // The checks run in order, so 15 returns 2 rather than 3, 10 returns 3, 26 returns 4,
            // 13 returns 5 and 7 returns 1.
            if (_cnt % 3 == 0)
            {
                return 2;
            }

            if (_cnt % 5 == 0)
            {
                return 3;
            }

            if (_cnt % 13 == 0)
            {
                return _cnt % 2 == 0 ? 4 : 5;
            }

            return _cnt % 2 == 0 ? 0 : 1;
        }

        public static Vector2 GetSpriteSize(string spriteName)
        {
            UISpriteData data = StaticAtlasesManager.Instance.GetSpriteData(spriteName);
            // An unknown sprite yields a zero size, which GetOffset treats as the widest possible
            // shift.
            if (data == null) return Vector2.zero;
            var dataVector2 = new Vector2(data.width, data.height);
            return dataVector2;
        }

        public static string GetRaidLocationSpriteName(bool isDestroyed, int id, bool storyMission = false, bool attacking = true)
        {
            string locName = "gm_rl_" + (id > 9 ? (string.Empty) : "0") + id + "_b";
            return locName;
        }

        public static string GetMineLocationSpriteName(MineKindId kindId, int level)
        {
            // The enum value indexes the locations icon list; Biochips adds level minus one, so
            // level 3 reads two entries further on.
            return GlobalSpriteNamesList.GetIconsNames(GlobalSpriteNamesList.IconsListType.Locations)[(int) kindId + (kindId == MineKindId.Biochips ? level - 1 : 0)];
        }

        public static void SetRaidLocationSprite(UISprite target, bool isDestroyed, int id, bool storyMission = false, bool attacking = true)
        {
            string spriteName = GetRaidLocationSpriteName(isDestroyed, id, storyMission, attacking);
            target.atlas = StaticAtlasesManager.Instance.GetAtlasBySpriteName(spriteName);
            target.spriteName = spriteName;
        }

        public static void SetMineLocationSprite(UISprite target, MineKindId kind, int level)
        {
            string spriteName = GetMineLocationSpriteName(kind, level);
            target.atlas = StaticAtlasesManager.Instance.GetAtlasBySpriteName(spriteName);
            target.spriteName = spriteName;
        }

        public static int GetOffset(int pos, int dim)
        {
            // dim must be below CellSize: at 300 the range is zero and the modulo throws.
            var shift = CellSize - dim;
            var offset = (int)GetSimplePseudoRandom((uint)pos, shift);
            // Example: dim 100 gives shift 200 and offset 0..199, so the result lies in -99..100,
            // spreading the sprite around the cell centre.
            var logicOffset = shift / 2 - offset; //negative offset = left, positive offset = right
            return logicOffset;
        }

        public static Vector2 GetRaidLocationOffset(MapPosStruct mapPos, bool isDestroyed, int typeId, bool isStory = false, bool isAttacking = false)
        {
            string spriteName = GetRaidLocationSpriteName(isDestroyed, typeId, isStory, isAttacking);

            Vector2 size = GetSpriteSize(spriteName);

            var offset = new Vector2(GetOffset(mapPos.X, (int)size.x), GetOffset(mapPos.Y, (int)size.y));

            return offset;
        }

        public static Vector2 GetLocationOffset(MapPosStruct mapPos, MineKindId kindId, int level)
        {
            string iconsName = GetMineLocationSpriteName(kindId, level);

            if (iconsName == null) return default (Vector2);

            Vector2 size = GetSpriteSize(iconsName);

            return new Vector2(GetOffset(mapPos.X, (int)size.x), GetOffset(mapPos.Y, (int)size.y));
        }

        public static Vector2 GetTowerOffset(MapPosStruct mapPost, int level)
        {
            return Vector2.zero;
        }
    }
}
