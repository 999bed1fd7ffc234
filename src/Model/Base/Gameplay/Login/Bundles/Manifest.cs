using System.Collections.Generic;
using Json;

namespace Assets.Model.Base.Gameplay.Login.Bundles
{
    /// <summary>
    /// The content bundles the auth server offers: where they are downloaded from, every bundle,
    /// and the names of those loaded before play and of those loaded later.
    /// </summary>
    public class Manifest
    {
        [Json.JsonAttribute("u")]
        public string BundlesUrl;
        /// <summary>
        /// Device-specific ending of the bundle URLs; set from the auth answer, not from the
        /// manifest JSON.
        /// </summary>
        [Json.JsonAttribute("s")]
        public string UrlSuffix;
        [Json.JsonAttribute("b")]
        public List<Bundle> Bundles;
        [Json.JsonAttribute("r")]
        public List<string> RequiredBundles;
        [Json.JsonAttribute("o")]
        public List<string> OptionalBundles;
    }
}
