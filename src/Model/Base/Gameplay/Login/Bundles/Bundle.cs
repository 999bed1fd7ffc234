/*
 * Describes a named, versioned bundle with a group and a priority, the assets it holds, optional
 * per-locale versions and the names of its parent bundles. Every field maps to a short JSON key
 * through JsonAttribute, and the nested Asset, AdditionalInfo, Size and LocaleInfo classes follow
 * the same scheme. IsLocalized and ToString build summaries from the bundle's lists.
 */
using System;
using System.Collections.Generic;
using Json;

namespace Assets.Model.Base.Gameplay.Login.Bundles
{
    public class Bundle
    {
        [Json.JsonAttribute("g")]
        public Bundle.Groups Group;
        [Json.JsonAttribute("n")]
        public string Name;
        [Json.JsonAttribute("v")]
        public int Version;
        [Json.JsonAttribute("p")]
        public int Priority;
        [Json.JsonAttribute("a")]
        public List<Bundle.Asset> Assets;
        [Json.JsonAttribute("d")]
        public List<Bundle.LocaleInfo> Locales;
        [Json.JsonAttribute("do")]
        public List<string> ParentBundles;

        /// <summary>
        /// True only when Locales is non-null and holds at least one entry. A null list and an
        /// empty list both count as not localized.
        /// </summary>
        public bool IsLocalized
        {
            get
            { return this.Locales != null && this.Locales.Count > 0; }
        }

        public override string ToString()
        {
            // Assets must be non-null here because its Count is read directly, while a null
            // ParentBundles is reported as 0 parents. For example, Name "ui", Version 3, 12 assets
            // and no parent list gives "Bundle 'ui'[v3], 12 assets, 0 parents".
            object[] objArray = new object[] { this.Name, this.Version, this.Assets.Count, this.ParentBundles == null ? 0 : this.ParentBundles.Count };
            return string.Format("Bundle '{0}'[v{1}], {2} assets, {3} parents", objArray);
        }

        public enum Groups
        {
            Standard,
            Animation,
            Sound
        }

        public class Asset
        {
            [Json.JsonAttribute("n")]
            public string Name;
            [Json.JsonAttribute("t")]
            public Bundle.Asset.Types Type;
            [Json.JsonAttribute("s")]
            public List<string> Sprites;
            [Json.JsonAttribute("i")]
            public Bundle.Asset.AdditionalInfo Info;

            public enum Types
            {
                GameObject,
                Texture,
                Atlas,
                Sound
            }

            /// <summary>
            /// Extra per-asset data whose ExpectedSize is a width and height pair held in Size.
            /// </summary>
            public class AdditionalInfo
            {
                [Json.JsonAttribute("s")]
                public Bundle.Asset.Size ExpectedSize;

                public AdditionalInfo() { }
            }

            public class Size
            {
                [Json.JsonAttribute("w")]
                public int Width;
                [Json.JsonAttribute("h")]
                public int Height;

                public Size() { }
            }
        }

        public class LocaleInfo
        {
            [Json.JsonAttribute("l")]
            public string Locale;
            [Json.JsonAttribute("v")]
            public int Version;

            public LocaleInfo() { }
        }
    }
}
