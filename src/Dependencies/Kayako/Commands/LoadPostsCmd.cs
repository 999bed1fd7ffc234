/*
 * Loads a ticket's posts for a user and stores them on the support object under that ticket id.
 * The optional known post id is passed to the fetch unchanged.
 */
using Assets.Model.Base;

namespace Assets.Dependencies.Kayako.Commands
{
    public class LoadPostsCmd : BaseKayakoCmd
    {
        private readonly ISupport _support;

        private readonly int _ticketId;
		private readonly int _userId;
        private readonly int? _knownPostId;

        public LoadPostsCmd(ISupport support, int ticketId, int userId, int? knownPostId=null):base("GetPosts")
        {
            _support = support;
            _ticketId = ticketId;
            _userId = userId;
            _knownPostId = knownPostId;
		}

        protected override void Action()
        {
			var posts = _support.Client.Extensions.GetTicketPosts(_ticketId, _userId, _knownPostId);
			_support.UpdateTicketPosts(_ticketId, posts);
        }
    }
}
