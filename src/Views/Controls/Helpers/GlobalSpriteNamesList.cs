using System;
using System.Collections.Generic;
using Assets.Views.Base.Common.Misc;

namespace Assets.Views.Controls.Helpers
{
    /// <summary>
    /// The sprite names of the icon sets that bindings pick by index, kept on one object of the
    /// scene.
    /// </summary>
    public class GlobalSpriteNamesList : SingletonBehavior<GlobalSpriteNamesList>
    {
        public enum IconsListType
        {
            SectorSkins,
            Locations
        }

        [Serializable]
        public class IconsList
        {
            public IconsListType Type;
            public List<string> Names = new List<string>();
        }

        public List<IconsList> Lists = new List<IconsList>();

        /// <summary>
        /// Null while no list object is loaded or when it holds no set of that type.
        /// </summary>
        public static List<string> GetIconsNames(IconsListType type)
        {
            if (Instance == null)
            {
                return null;
            }
            var list = Instance.Lists.Find(l => l.Type == type);
            return list == null ? null : list.Names;
        }
    }
}
