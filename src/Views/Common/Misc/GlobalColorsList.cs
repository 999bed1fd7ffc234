using System;
using System.Collections.Generic;
using Assets.Views.Base.Common.Misc;
using UnityEngine;

namespace Assets.Views.Common.Misc
{
    /// <summary>
    /// The colour presets that bindings pick by index, kept on one object of the scene.
    /// </summary>
    public class GlobalColorsList : SingletonBehavior<GlobalColorsList>
    {
        public enum ColorsListType
        {
            ResourcesText,
            ColorPreset
        }

        [Serializable]
        public class ColorsList
        {
            public ColorsListType Type;
            public List<Color> Colors = new List<Color>();
        }

        public List<ColorsList> Lists = new List<ColorsList>();

        /// <summary>
        /// Null while no list object is loaded or when it holds no set of that type.
        /// </summary>
        public static List<Color> GetColors(ColorsListType type)
        {
            if (Instance == null)
            {
                return null;
            }
            var list = Instance.Lists.Find(l => l.Type == type);
            return list == null ? null : list.Colors;
        }
    }
}
