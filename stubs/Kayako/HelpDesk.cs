// Stand-in for the help desk server that KayakoClient talks to (namespace KayakoRestApi): a small
// working help desk kept in memory, one for each address. It holds users (one for each device),
// their tickets with posts and attachments, the ticket types, and a knowledge base of categories
// and articles for each app and language, which is empty until some are added. It hands out
// copies, as a server would, so that what a client changes stays with the client.
using System;
using System.Collections.Generic;
using System.Linq;
using KayakoRestApi.Core.Knowledgebase;
using KayakoRestApi.Core.Tickets;
using KayakoRestApi.Core.Users;

namespace KayakoRestApi
{
    public class HelpDesk
    {
        private static readonly Dictionary<string, HelpDesk> Desks = new Dictionary<string, HelpDesk>();

        private readonly object _sync = new object();
        private readonly List<TicketType> _ticketTypes = new List<TicketType>();
        private readonly List<Filed<KnowledgebaseCategory>> _categories = new List<Filed<KnowledgebaseCategory>>();
        private readonly List<Filed<KnowledgebaseArticle>> _articles = new List<Filed<KnowledgebaseArticle>>();
        private readonly Dictionary<string, UserRecord> _usersByDevice = new Dictionary<string, UserRecord>();
        private readonly Dictionary<string, int> _departmentsByApp = new Dictionary<string, int>();
        private readonly Dictionary<int, TicketRecord> _tickets = new Dictionary<int, TicketRecord>();
        private int _lastUserId;
        private int _lastTicketId;
        private int _lastPostId;
        private int _lastAttachmentId;

        /// <summary>
        /// The help desk at this address, opened empty on first use.
        /// </summary>
        public static HelpDesk At(string url)
        {
            lock (Desks)
            {
                HelpDesk desk;
                if (!Desks.TryGetValue(url ?? string.Empty, out desk))
                {
                    desk = new HelpDesk();
                    Desks.Add(url ?? string.Empty, desk);
                }
                return desk;
            }
        }

        #region The staff's side

        public void AddTicketType(TicketType type)
        {
            lock (_sync)
            {
                _ticketTypes.Add(new TicketType { Id = type.Id, Title = type.Title });
            }
        }

        public void AddCategory(string appId, string lang, KnowledgebaseCategory category)
        {
            lock (_sync)
            {
                _categories.Add(new Filed<KnowledgebaseCategory>(appId, lang, category.Copy()));
            }
        }

        public void AddArticle(string appId, string lang, KnowledgebaseArticle article)
        {
            lock (_sync)
            {
                _articles.Add(new Filed<KnowledgebaseArticle>(appId, lang, article.Copy()));
            }
        }

        /// <summary>
        /// A staff answer to the ticket.
        /// </summary>
        public TicketPost Reply(int ticketId, string contents)
        {
            lock (_sync)
            {
                return AddPost(FindTicket(ticketId), contents, true, new List<string>());
            }
        }

        #endregion

        #region The client's side

        internal UserData LoadUser(string appId, string lang, string deviceGuid, string fullName)
        {
            lock (_sync)
            {
                UserRecord user;
                if (!_usersByDevice.TryGetValue(deviceGuid, out user))
                {
                    int departmentId;
                    if (!_departmentsByApp.TryGetValue(appId ?? string.Empty, out departmentId))
                    {
                        // Departments are made up here, one per app id, numbered from 1 in the
                        // order apps first appear; a Kayako desk has the departments its staff set
                        // up.
                        departmentId = _departmentsByApp.Count + 1;
                        _departmentsByApp.Add(appId ?? string.Empty, departmentId);
                    }
                    user = new UserRecord { UserId = ++_lastUserId, DepartmentId = departmentId };
                    _usersByDevice.Add(deviceGuid, user);
                }
                user.FullName = fullName;
                user.Lang = lang;

                return new UserData
                {
                    UserId = user.UserId,
                    DepartmentId = user.DepartmentId,
                    TicketTypes = _ticketTypes.Select(t => new TicketType { Id = t.Id, Title = t.Title }).ToList()
                };
            }
        }

        internal Ticket CreateTicket(string deviceGuid, string subject, string contents, int typeId, string lang,
            string breadcrumbs, Dictionary<string, string> metadata)
        {
            lock (_sync)
            {
                UserRecord user;
                if (deviceGuid == null || !_usersByDevice.TryGetValue(deviceGuid, out user))
                {
                    throw new InvalidOperationException("No help desk user for this device");
                }

                var record = new TicketRecord
                {
                    Id = ++_lastTicketId,
                    Subject = subject,
                    TypeId = typeId,
                    UserId = user.UserId,
                    DepartmentId = user.DepartmentId,
                    Lang = lang,
                    Breadcrumbs = breadcrumbs,
                    Metadata = metadata == null ? null : new Dictionary<string, string>(metadata)
                };
                _tickets.Add(record.Id, record);
                AddPost(record, contents, false, new List<string>());
                return record.ToListed();
            }
        }

        internal TicketPost AddPost(int ticketId, int userId, string contents, List<string> attachmentPaths)
        {
            lock (_sync)
            {
                return AddPost(FindTicket(ticketId, userId), contents, false, attachmentPaths ?? new List<string>());
            }
        }

        internal List<Ticket> GetTickets(int userId, int departmentId)
        {
            lock (_sync)
            {
                return _tickets.Values
                    .Where(t => t.UserId == userId && t.DepartmentId == departmentId)
                    .OrderBy(t => t.Id)
                    .Select(t => t.ToListed())
                    .ToList();
            }
        }

        internal List<TicketPost> GetPosts(int ticketId, int userId, int? knownPostId)
        {
            lock (_sync)
            {
                return FindTicket(ticketId, userId).Posts
                    .Where(p => !knownPostId.HasValue || p.Id > knownPostId.Value)
                    .Select(p => p.Copy())
                    .ToList();
            }
        }

        internal TicketAttachment GetAttachment(int attachmentId, int postId, int ticketId)
        {
            lock (_sync)
            {
                TicketRecord ticket;
                if (!_tickets.TryGetValue(ticketId, out ticket))
                {
                    return null;
                }
                var attachment = ticket.Posts
                    .Where(p => p.Id == postId)
                    .SelectMany(p => p.Attachments)
                    .FirstOrDefault(a => a.Id == attachmentId);
                return attachment == null ? null : attachment.Copy(true);
            }
        }

        internal void UpdateMetadata(int ticketId, int userId, Dictionary<string, string> metadata, string breadcrumbs)
        {
            lock (_sync)
            {
                var ticket = FindTicket(ticketId, userId);
                ticket.Metadata = metadata == null ? null : new Dictionary<string, string>(metadata);
                ticket.Breadcrumbs = breadcrumbs;
            }
        }

        internal List<KnowledgebaseCategory> GetCategories(string appId, string lang)
        {
            lock (_sync)
            {
                return _categories.Where(c => c.IsFor(appId, lang)).Select(c => c.Item.Copy()).ToList();
            }
        }

        internal List<KnowledgebaseArticle> GetArticles(string appId, string lang)
        {
            lock (_sync)
            {
                return _articles.Where(a => a.IsFor(appId, lang)).Select(a => a.Item.Copy()).ToList();
            }
        }

        #endregion

        private TicketRecord FindTicket(int ticketId)
        {
            TicketRecord ticket;
            if (!_tickets.TryGetValue(ticketId, out ticket))
            {
                throw new InvalidOperationException(string.Format("No ticket {0}", ticketId));
            }
            return ticket;
        }

        private TicketRecord FindTicket(int ticketId, int userId)
        {
            var ticket = FindTicket(ticketId);
            if (ticket.UserId != userId)
            {
                throw new InvalidOperationException(string.Format("Ticket {0} is not user {1}'s", ticketId, userId));
            }
            return ticket;
        }

        private TicketPost AddPost(TicketRecord ticket, string contents, bool byStaff, List<string> attachmentPaths)
        {
            var post = new TicketPost
            {
                Id = ++_lastPostId,
                Contents = contents,
                IsAdministrator = byStaff,
                DateTime = DateTime.UtcNow,
                Attachments = new List<TicketAttachment>()
            };
            foreach (var path in attachmentPaths)
            {
                post.Attachments.Add(new TicketAttachment
                {
                    Id = ++_lastAttachmentId,
                    TicketId = ticket.Id,
                    TicketPostId = post.Id,
                    FileName = System.IO.Path.GetFileName(path),
                    Contents = System.IO.File.ReadAllBytes(path)
                });
            }
            ticket.Posts.Add(post);
            return post.Copy();
        }

        private class Filed<T>
        {
            private readonly string _appId;
            private readonly string _lang;

            public Filed(string appId, string lang, T item)
            {
                _appId = appId;
                _lang = lang;
                Item = item;
            }

            public T Item { get; private set; }

            public bool IsFor(string appId, string lang)
            {
                return _appId == appId && string.Equals(_lang, lang, StringComparison.OrdinalIgnoreCase);
            }
        }

        private class UserRecord
        {
            public int UserId;
            public int DepartmentId;
            public string FullName;
            public string Lang;
        }

        private class TicketRecord
        {
            public int Id;
            public string Subject;
            public int TypeId;
            /// <summary>
            /// Nothing here ever closes a ticket, so IsClosed stays false, while on a Kayako desk
            /// staff can close tickets.
            /// </summary>
            public bool IsClosed;
            public int UserId;
            public int DepartmentId;
            public string Lang;
            public string Breadcrumbs;
            public Dictionary<string, string> Metadata;
            public readonly List<TicketPost> Posts = new List<TicketPost>();

            /// <summary>
            /// The ticket as a list gives it: without its posts, with its last post.
            /// </summary>
            public Ticket ToListed()
            {
                return new Ticket
                {
                    Id = Id,
                    Subject = Subject,
                    TypeId = TypeId,
                    IsClosed = IsClosed,
                    LastPost = Posts.Count == 0 ? null : Posts[Posts.Count - 1].Copy()
                };
            }
        }
    }
}
