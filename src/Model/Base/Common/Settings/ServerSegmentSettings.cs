/*
 * Turns segment addresses into segment.ashx URLs and fixes one of them, chosen by index, as the
 * current segment.
 */
namespace Assets.Model.Base.Common.Settings
{
    using System.Collections.Generic;
    using System.Linq;

    using Assets.Model.Base.Network.GameServer.Utils;

    public class ServerSegmentSettings
    {
        public readonly int CurrentId;
        public readonly string CurrentUrl;

        private readonly List<string> _segmentUrls;

        public ServerSegmentSettings(IEnumerable<string> segmentAddresses, int currentSegmentId)
        {
            _segmentUrls = segmentAddresses.Select(a => AddressToUrl(a)).ToList();

            CurrentId = currentSegmentId;
            // The index must lie within the list, or construction throws.
            CurrentUrl = _segmentUrls[CurrentId];
        }

        public int Count
        {
            get { return _segmentUrls.Count; }
        }

        public string this[int segmentId]
        {
            // -1 is shorthand for the current segment; any other id indexes the list directly, so
            // 0 is the first URL.
            get { return segmentId == -1 ? CurrentUrl : _segmentUrls[segmentId]; }
        }

        public static string AddressToUrl(string address)
        {
            return UrlUtil.MakeUrl(address, "segment.ashx");
        }
    }
}
