/*
 * Contract for a support-desk receiver: callers push knowledgebase, ticket, post, user, attachment
 * and unread-count updates into it, and it exposes the REST client it holds.
 */
using System.Collections.Generic;
using KayakoRestApi;
using KayakoRestApi.Core.Knowledgebase;
using KayakoRestApi.Core.Tickets;
using KayakoRestApi.Core.Users;

namespace Assets.Dependencies.Kayako
{
    public interface ISupport
    {
        void UpdateKnowledgebase(KnowledgebaseCategory knowledgebase);

        /// <summary>
        /// Single and list overloads let either one ticket or a batch be pushed.
        /// </summary>
        void UpdateTickets(Ticket ticket);

        void UpdateTickets(List<Ticket> tickets);

        /// <summary>
        /// Posts arrive with their ticket id alongside, since a post is passed without its ticket.
        /// </summary>
        void UpdateTicketPosts(int ticketId, List<TicketPost> posts);

        void UpdateTicketPosts(int ticketId, TicketPost post);

        void UpdateUser(UserData user);

        void AttachmentWasLoaded(TicketAttachment attachment);

        void UpdateUnreadCount(int count);

        KayakoClient Client { get; }
    }
}
