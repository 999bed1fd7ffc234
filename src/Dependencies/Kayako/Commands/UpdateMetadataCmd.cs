/*
 * Sends a metadata dictionary and a breadcrumbs string for one ticket and user through the client
 * extensions. Nothing is returned or reported back to the support object after the call.
 */
using System.Collections.Generic;
using Assets.Model.Base;

namespace Assets.Dependencies.Kayako.Commands
{
    public class UpdateMetadataCmd : BaseKayakoCmd
    {
        private readonly ISupport _support;
        private readonly Dictionary<string, string> _metadata;
        private readonly string _breadcrumbs;
        private readonly int _userId;
        private readonly int _ticketId;

        public UpdateMetadataCmd(ISupport support, Dictionary<string, string> metadata, string breadcrumbs, int userId, int ticketId)
            : base("UpdateMetadata")
        {
            _support = support;
            _metadata = metadata;
            _breadcrumbs = breadcrumbs;
            _userId = userId;
            _ticketId = ticketId;
        }

        protected override void Action()
        {
            // Every stored field is passed unchanged in the order ticket id, user id, metadata,
            // breadcrumbs, which differs from the constructor's parameter order.
            _support.Client.Extensions.UpdateMetadata(_ticketId, _userId, _metadata, _breadcrumbs);
        }
    }
}
