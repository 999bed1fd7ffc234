/*
 * Maps a Facebook application's id, name and namespace from JSON.
 */
using Json;

namespace Assets.Model.Base.Common.SocialInteraction.Facebook
{
    public class FacebookApplication
    {
        [Json.Json("id")]
        public long Id;

        [Json.Json("name")]
        public string Name;

        [Json.Json("namespace")]
        public string Namespace;
    }
}
