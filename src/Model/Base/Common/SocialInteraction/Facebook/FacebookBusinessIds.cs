/*
 * Mirrors the nested JSON shape ids_for_business.data[], where each entry holds an id and an app
 * with its own id.
 */
using System.Collections.Generic;
using Json;

namespace Assets.Model.Base.Common.SocialInteraction.Facebook
{
    public class FacebookBusinessIds
    {
        [Json.Json("ids_for_business")]
        public IdsForBusiness IdsForBusiness;
    }

    public class IdsForBusiness
    {
        [Json.Json("data")]
        public List<FacebookBusinessId> Data;
    }

    public class FacebookBusinessId
    {
        /// <summary>
        /// The JSON id field lands in FbId, while App holds the app's own id.
        /// </summary>
        [Json.Json("id")]
        public long FbId;

        [Json.Json("app")]
        public FacebookApp App;
    }

    public class FacebookApp
    {
        [Json.Json("id")]
        public long Id;
    }
}
