using System;
using System.Collections.Generic;
using Assets.Views.Base.Common.Misc;

namespace Assets.Views.Controls.Helpers
{
    /// <summary>
    /// Sets of sprites with their sizes, kept on one object of the scene.
    /// </summary>
    public class GlobalSpritesList : SingletonBehavior<GlobalSpritesList>
    {
        public enum SpritesType
        {
            GlobalMapEmptiness
        }

        [Serializable]
        public class SpriteData
        {
            public string FrameName;
            public int Width;
            public int Height;
        }

        [Serializable]
        public class SpritesSet
        {
            public SpritesType Type;
            public List<SpriteData> Sprites = new List<SpriteData>();
        }

        public List<SpritesSet> Sets = new List<SpritesSet>();

        /// <summary>
        /// Null while no list object is loaded or when it holds no set of that type.
        /// </summary>
        public static List<SpriteData> GetsSprites(SpritesType type)
        {
            if (Instance == null)
            {
                return null;
            }
            var set = Instance.Sets.Find(s => s.Type == type);
            return set == null ? null : set.Sprites;
        }
    }
}
