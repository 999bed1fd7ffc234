using System.Collections.Generic;

namespace Assets.Model.Base.Gameplay.Login.Bundles
{
    /// <summary>
    /// The content bundles the client may load: every bundle, the names to load before the game
    /// starts and the names to load after it, and where they are served from. UrlSuffix is chosen
    /// per device and set after the manifest is read.
    /// </summary>
    public class Manifest
    {
        [Json.JsonAttribute("b")]
        public List<Bundle> Bundles;
        [Json.JsonAttribute("r")]
        public List<string> RequiredBundles;
        [Json.JsonAttribute("o")]
        public List<string> OptionalBundles;
        [Json.JsonAttribute("u")]
        public string BundlesUrl;
        [Json.JsonAttribute("s")]
        public string UrlSuffix;
    }
}
