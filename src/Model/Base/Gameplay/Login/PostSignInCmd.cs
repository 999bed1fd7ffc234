/*
 * Game command "PostSignIn", sent with HTTP retry turned off, whose output may carry radar, rating
 * and rating-prize data. On success, each part that is present is applied: radar locations go to
 * the user model inside one EditUser scope, and ratings and prizes go to AppModel.Ratings. A fault
 * is logged unless the command was explicitly aborted.
 */
using System.Collections.Generic;
using System.Reflection;
using Assets.Model.Base.Common.Logging;
using Assets.Model.Base.Gameplay.LoyalityProgram.Data;
using Assets.Model.Base.Gameplay.Map;
using Assets.Model.Base.Gameplay.Ratings;
using Assets.Model.Base.Network.GameServer;
using Assets.Model.Base.Network.GameServer.Dto;
using Json;

namespace Assets.Model.Base.Gameplay.Login
{
    public class PostSignInCmd : GameCmd<PostSignInCmd.Output>
    {
        private static readonly ILog Log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        public PostSignInCmd()
        {
            this.AllowHttpRetry = false;
            this.Init("PostSignIn");
        }

        protected override void OnOk(PostSignInCmd.Output result)
        {
            // A null output leaves the model untouched, and each section below is applied only
            // when it is present.
            if (result == null)
            {
                return;
            }
            using (var user = AppModel.EditUser())
            {
                if (result.RadarResult != null)
                {
                    // The radar locations are refreshed using the radius given by the sector's
                    // current radar level.
                    var radarRadius = user.Sector.GetRadarLevel();
                    user.Locations.UpdateRadarLocations(radarRadius, result.RadarResult);
                }
                if (result.RatingResult != null)
                {
                    AppModel.Ratings.Update(AppModel.UserId, result.RatingResult);
                }
                if (result.RatingPrizes != null)
                {
                    foreach (var prize in result.RatingPrizes)
                    {
                        // Dictionary keys arrive as ints and are cast to RatingType, with one
                        // UpdatePrizes call per rating entry.
                        AppModel.Ratings.UpdatePrizes((RatingType)prize.Key, prize.Value);
                    }
                }
            }
        }

        protected override void OnError(FaultDto faultDto)
        {
            if (!this.ExplicitlyAborted)
            {
                // Prints the game connection error count followed by a fixed 3.
                PostSignInCmd.Log.WarnFormat("{0}: ERROR, FaultDto - {1}\n{2}/{3}", new object[] { this.Request.Tag, this.Response.FaultDto.ToString(), GameConnectionStatus.ErrorsInRaw, 3 });
            }
        }

        public class Output
        {
            [JsonAttribute("m")]
            public MapOutput RadarResult;
            [JsonAttribute("r")]
            public UserRatingsOutput RatingResult;
            [JsonAttribute("p")]
            public Dictionary<int, List<UserPrize>> RatingPrizes;
        }
    }
}
