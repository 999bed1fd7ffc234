/*
 * Sends a reply through the support client's extension call and then stores the post it returns in
 * the support model's posts for that ticket, in that order inside Action.
 */
using System.Collections.Generic;

namespace Assets.Dependencies.Kayako.Commands
{
    /// <summary>
    /// Posts the user's reply, with the chosen images attached, and adds it to the ticket's posts.
    /// </summary>
    public class AddPostCmd : BaseKayakoCmd
    {
        private readonly ISupport _support;
        private readonly int _ticketId;
        private readonly string _message;
        private readonly int _userId;
        private readonly List<string> _imagePaths;

        public AddPostCmd(ISupport support, int ticketId, string message, int userId, List<string> imagePaths)
            : base("AddPost")
        {
            _support = support;
            _ticketId = ticketId;
            _message = message;
            _userId = userId;
            _imagePaths = imagePaths;
        }

        protected override void Action()
        {
            var post = _support.Client.Extensions.AddTicketPost(_ticketId, _userId, _message, _imagePaths);
            // Reached only if the call above returns, so a post that fails to send never reaches
            // the stored posts.
            _support.UpdateTicketPosts(_ticketId, post);
        }
    }
}
