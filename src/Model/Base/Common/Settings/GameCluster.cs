/*
 * JSON record of a game cluster: its numeric id, its locale and the segment addresses that
 * GameServerSettings picks from at random.
 */
namespace Assets.Model.Base.Common.Settings
{
    using System.Collections.Generic;
    using Json;

    public class GameCluster
    {

        [Json.JsonAttribute("i")]
        public int Id;

        [Json.JsonAttribute("c")]
        public string Locale;

        [Json.JsonAttribute("s")]
        public List<string> SegmentAddresses;

    }
}
