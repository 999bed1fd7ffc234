// Stand-in for the help desk client's Ticket (KayakoRestApi.Core.Tickets). A listed ticket comes
// without its posts but with its last post; Posts, KnownPostId and IsRead are the client's own.
using System.Collections.Generic;

namespace KayakoRestApi.Core.Tickets
{
    public class Ticket
    {
        private TicketPost _lastPost;

        public int Id { get; set; }
        public string Subject { get; set; }
        public int TypeId { get; set; }
        public bool IsClosed { get; set; }

        public List<TicketPost> Posts { get; set; }

        /// <summary>
        /// The last of Posts once they are loaded, else the last post the help desk listed.
        /// </summary>
        public TicketPost LastPost
        {
            get { return Posts != null && Posts.Count > 0 ? Posts[Posts.Count - 1] : _lastPost; }
            internal set { _lastPost = value; }
        }

        /// <summary>
        /// The highest post id the client holds.
        /// </summary>
        public int? KnownPostId { get; set; }

        public bool IsRead { get; set; }
    }
}
