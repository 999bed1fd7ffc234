using System.Collections.Generic;

namespace Assets.Dependencies.Kayako.Commands
{
    /// <summary>
    /// Opens a ticket with the message as its first post, along with the player's metadata and
    /// breadcrumbs, and adds it to the support's tickets.
    /// </summary>
    public class CreateTicketCmd : BaseKayakoCmd
    {
        private readonly ISupport _support;
        private readonly string _subject;
        private readonly string _message;
        private readonly int _type;
        private readonly string _lang;
        private readonly string _breadcrumbs;
        private readonly Dictionary<string, string> _metadata;

        public CreateTicketCmd(ISupport support, string subject, string message, int type, string lang, string breadcrumbs,
            Dictionary<string, string> metadata)
            : base("CreateTicket")
        {
            _support = support;
            _subject = subject;
            _message = message;
            _type = type;
            _lang = lang;
            _breadcrumbs = breadcrumbs;
            _metadata = metadata;
        }

        protected override void Action()
        {
            var ticket = _support.Client.Extensions.CreateTicket(_subject, _message, _type, _lang, _breadcrumbs, _metadata);
            _support.UpdateTickets(ticket);
        }
    }
}
