// Stand-in for the help desk client's request calls (KayakoClient.Extensions, namespace
// KayakoRestApi): each call is answered by the client's in-memory HelpDesk. A call about a ticket
// that is not the user's throws InvalidOperationException, as the server refuses it.
using System.Collections.Generic;
using KayakoRestApi.Core.Knowledgebase;
using KayakoRestApi.Core.Tickets;
using KayakoRestApi.Core.Users;

namespace KayakoRestApi
{
    public class ClientExtensions
    {
        private readonly HelpDesk _desk;
        private readonly string _deviceGuid;

        internal ClientExtensions(HelpDesk desk, string deviceGuid)
        {
            _desk = desk;
            _deviceGuid = deviceGuid;
        }

        /// <summary>
        /// The device's help desk user, made on its first call.
        /// </summary>
        public UserData GetUser(string appId, string lang, string deviceGuid, string fullName)
        {
            return _desk.LoadUser(appId, lang, deviceGuid, fullName);
        }

        /// <summary>
        /// Opens a ticket for this client's device user, with the message as its first post; the
        /// ticket comes back as GetTickets lists it.
        /// </summary>
        public Ticket CreateTicket(string subject, string message, int typeId, string lang, string breadcrumbs,
            Dictionary<string, string> metadata)
        {
            return _desk.CreateTicket(_deviceGuid, subject, message, typeId, lang, breadcrumbs, metadata);
        }

        /// <summary>
        /// Adds the user's post, with the files at attachmentPaths attached.
        /// </summary>
        public TicketPost AddTicketPost(int ticketId, int userId, string message, List<string> attachmentPaths)
        {
            return _desk.AddPost(ticketId, userId, message, attachmentPaths);
        }

        /// <summary>
        /// The user's tickets in the department, each without its posts but with its last post.
        /// </summary>
        public List<Ticket> GetTickets(int userId, int departmentId)
        {
            return _desk.GetTickets(userId, departmentId);
        }

        /// <summary>
        /// The ticket's posts after knownPostId (all when it is null), oldest first.
        /// </summary>
        public List<TicketPost> GetTicketPosts(int ticketId, int userId, int? knownPostId)
        {
            return _desk.GetPosts(ticketId, userId, knownPostId);
        }

        /// <summary>
        /// The attachment with its contents; null when there is no such attachment.
        /// </summary>
        public TicketAttachment GetAttachmentById(int attachmentId, int postId, int ticketId)
        {
            return _desk.GetAttachment(attachmentId, postId, ticketId);
        }

        public void UpdateMetadata(int ticketId, int userId, Dictionary<string, string> metadata, string breadcrumbs)
        {
            _desk.UpdateMetadata(ticketId, userId, metadata, breadcrumbs);
        }

        public List<KnowledgebaseCategory> GetKnowledgebaseCategories(string appId, string lang)
        {
            return _desk.GetCategories(appId, lang);
        }

        public List<KnowledgebaseArticle> GetKnowledgebaseArticles(string appId, string lang)
        {
            return _desk.GetArticles(appId, lang);
        }
    }
}
