/*
 * Keeps the client-side help desk state for the player: user and department ids, tickets with
 * their posts, FAQ categories, queued image attachments and an unread-reply count. Public methods
 * start command objects, each given this manager, and the ISupport update methods merge incoming
 * users, tickets and posts into that state and raise the matching events. Init builds the client,
 * InitConversion loads the user and sets IsInited only on success, and RefreshTickets throws until
 * then. While CanUse is false, data loading is skipped and the form methods fall back to
 * AppViewModel.Support's native screens.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Assets.Dependencies.Build;
using Assets.Dependencies.Kayako.Commands;
using Assets.Model.Base;
using Assets.Model.Base.Common.Errors;
using Assets.Model.Base.Common.Events;
using Assets.Model.Base.Common.Logging;
using Assets.Model.Base.Gameplay;
using Assets.Model.Base.Gameplay.Login;
using Assets.Model.Base.Network.GameServer;
using Assets.ViewModel.Base;
using Assets.ViewModel.Base.Forms.Faq;
using KayakoRestApi;
using KayakoRestApi.Core.Knowledgebase;
using KayakoRestApi.Core.Tickets;
using KayakoRestApi.Core.Users;

namespace Assets.Dependencies.Kayako {
    public class KayakoSupportManager : ISupport {
        /// <summary>
        /// Ticket type preset in the create-ticket form that OpenSupportForm opens.
        /// </summary>
        public const int FeedBackTicketTypeId = 5;

        private readonly string _appId;
        /// <summary>
        /// Image paths queued for the next post; AddPost sends them, and both ClearAttachment and
        /// Reset empty the list.
        /// </summary>
        private readonly List<string> _imagePaths = new List<string>();

        /// <summary>
        /// Rebuilt by UpdateMetadata right before each CreateTicket; null after Reset.
        /// </summary>
        private Dictionary<string, string> _metadata;

        public EventNoExcept OnUserUpdated = new EventNoExcept();
        public EventNoExcept OnTicketsUpdated = new EventNoExcept();
        public EventNoExcept<int> OnPostsUpdated = new EventNoExcept<int>();
        public EventNoExcept OnAttachmentUpdated = new EventNoExcept();
        /// <summary>
        /// Raised only from UpdateUnreadCount, and only while the game is active.
        /// </summary>
        public UserEvent OnReplyCountChange = new UserEvent("SupportManager.OnReplyCountChange");

        /// <summary>
        /// Created once by InitKayakoClient and reused afterwards.
        /// </summary>
        public KayakoRestApi.KayakoClient Client;
        /// <summary>
        /// When false, RefreshTickets and InitConversion return without doing anything.
        /// </summary>
        public bool CanUse;

        public KayakoSupportManager() {
            _appId = BuildSettings.BundleIdentifier;
            SupportNativeManager.Init();
        }

        private static readonly ILog Log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);
        /// <summary>
        /// Static, so every instance shares one trail; its text is attached to each new ticket in
        /// CreateTicket.
        /// </summary>
        private static readonly KayakoRestApi.Utilities.Breadcrumb<string> Breadcrumbs = new KayakoRestApi.Utilities.Breadcrumb<string>(30);

        /// <summary>
        /// Replaces the whole list; posts loaded into the previous Ticket objects are not carried
        /// over.
        /// </summary>
        void ISupport.UpdateTickets(List<Ticket> tickets) {
            Tickets = tickets;
            OnTicketsUpdated.Enqueue();
        }

        /// <summary>
        /// Merges a batch of posts; a null or empty batch, no ticket list, or an unknown ticket id
        /// changes nothing and raises no event.
        /// </summary>
        void ISupport.UpdateTicketPosts(int ticketId, List<TicketPost> posts) {
            if (Tickets == null || posts == null || posts.Count == 0) {
                return;
            }

            Ticket ticket = Tickets.FirstOrDefault(item => item.Id == ticketId);
            if (ticket == null) {
                return;
            }

            if (ticket.Posts == null || ticket.Posts.Count == 0) {
                ticket.Posts = posts;
            }
            else {
                ticket.Posts.AddRange(posts);
            }

            // Posts end up in ascending id order and KnownPostId holds the highest id, which
            // TryLoadPosts passes to LoadPostsCmd. Example: posts 3 and 7 plus a batch with 5 give
            // 3, 5, 7 and KnownPostId 7.
            ticket.Posts.Sort(PostsSort);
            ticket.KnownPostId = ticket.Posts.Max(item => item.Id);
            ticket.IsRead = true;
            // Settings are read and written on the main thread. The stored map goes from ticket id
            // to the id of its LastPost; a changed entry lowers the unread count by one, while a
            // first entry only records the id. Example: map {12: 40}, LastPost 44 gives {12: 44}
            // and UnreadCount 3 becomes 2.
            AppModel.MainThread.DispatchOrEnqueue("Kayako.UpdateTicketPosts", () => {
                Dictionary<int, int> knownPostsIds = AppModel.Settings.KayakoKnownPostsIds ?? new Dictionary<int, int>();
                if (knownPostsIds.ContainsKey(ticket.Id)) {
                    if (knownPostsIds[ticket.Id] != ticket.LastPost.Id) {
                        knownPostsIds[ticket.Id] = ticket.LastPost.Id;
                        UpdateUnreadCount(UnreadCount - 1);
                    }
                }
                else {
                    knownPostsIds.Add(ticket.Id, ticket.LastPost.Id);
                }

                AppModel.Settings.KayakoKnownPostsIds = knownPostsIds;
            });

            // Enqueued right away, so listeners may run before the dispatched settings update has
            // happened.
            OnPostsUpdated.Enqueue(ticketId);
        }

        /// <summary>
        /// Adds one post; a post whose id is already present is logged and skipped, yet the list is
        /// still sorted and the event still raised. Read state and the unread count are left alone.
        /// </summary>
        void ISupport.UpdateTicketPosts(int ticketId, TicketPost post) {
            if (Tickets == null || post == null) {
                return;
            }

            Ticket ticket = Tickets.FirstOrDefault(item => item.Id == ticketId);
            if (ticket == null) {
                return;
            }

            if (ticket.Posts == null) {
                ticket.Posts = new List<TicketPost> { post };
            }
            else if (!ticket.Posts.Exists(item => item.Id == post.Id)) {
                ticket.Posts.Add(post);
            }
            else {
                Log.Warn("Post already exists");
            }

            ticket.Posts.Sort(PostsSort);
            ticket.KnownPostId = ticket.Posts.Max(item => item.Id);
            OnPostsUpdated.Enqueue(ticketId);
        }

        /// <summary>
        /// A null user is ignored and keeps the previous ids and ticket types.
        /// </summary>
        void ISupport.UpdateUser(UserData user) {
            if (user == null) {
                return;
            }

            User = user.UserId;
            Department = user.DepartmentId;
            TicketTypes = user.TicketTypes;
            OnUserUpdated.Enqueue();
        }

        void ISupport.AttachmentWasLoaded(TicketAttachment attachment) {
            // Attachments without contents or a file name are dropped without showing anything.
            if (attachment.Contents == null || string.IsNullOrEmpty(attachment.FileName)) {
                return;
            }

            AppModel.MainThread.DispatchOrEnqueue("SaveAttachment", () => {
                SupportNativeManager.ShowImage(attachment);
            });
        }

        KayakoRestApi.KayakoClient ISupport.Client {
            get { return Client; }
        }

        public int User { get; private set; }
        public int Department { get; private set; }
        public List<Ticket> Tickets { get; private set; }
        public List<TicketType> TicketTypes { get; private set; }
        public KnowledgebaseCategory Faq { get; private set; }
        public int UnreadCount { get; private set; }
        public string UserId { get; private set; }
        public bool HasAttachemt { get { return _imagePaths.AotAny(); } }
        public bool IsInited { get; private set; }

        /// <summary>
        /// The sign-in answer's advice on asking the player to rate the app.
        /// </summary>
        public AppRate.AppRateRecomendation NeedToAppRate { get; set; }

        /// <summary>
        /// Replies from support the player has not read yet.
        /// </summary>
        public int SupportReplyCount {
            get { return UnreadCount; }
        }

        /// <summary>
        /// Only builds the client; the help desk user is loaded by InitConversion.
        /// </summary>
        public void Init() {
            InitKayakoClient();
        }

        public void SetUserId(string userId) {
            UserId = userId;
        }

        public void LeaveBradcrumb(string breadcrumb) {
            LeaveBreadcrumbs(breadcrumb);
        }

        /// <summary>
        /// The conversation, FAQ and review screens of the phone's support SDK are what the game
        /// shows when the help desk can't be used; there is no such screen to open here.
        /// </summary>
        public void ShowConversation() {
            Log.Info("Native support conversation is not available");
        }

        public void ShowFaqSection(string section) {
            Log.InfoFormat("Native support FAQ section {0} is not available", section);
        }

        public void TryShowReviewAlert(int delayMs) {
            // Logs only when the sign-in answer recommended a rating.
            if (NeedToAppRate == AppRate.AppRateRecomendation.Recommended) {
                Log.Info("Native review alert is not available");
            }
        }

        /// <summary>
        /// Tickets, User, Department, UnreadCount and Client survive a reset; since IsInited goes
        /// false, InitConversion must run again before RefreshTickets.
        /// </summary>
        public void Reset() {
            UserId = null;
            _imagePaths.Clear();
            _metadata = null;
            IsInited = false;
        }

        public void OpenSupportForm() {
            // Off the main thread the call is logged and dropped, with no fallback and no report.
            if (!AppModel.MainThread.IsCurrent) {
                Log.Error("Cannot open Support Form not from Main Thread!");
                return;
            }
            if (!CanUse) {
                AppViewModel.Support.ShowConversation();
                return;
            }
            // With the game active, popups close and the create-ticket form opens on the feedback
            // type; otherwise the native conversation is shown and the app restarts. The
            // conversation report below is sent in both cases but not when CanUse is false.
            if (AppModel.IsActive) {
                AppViewModel.CloseAllPopups();
                AppViewModel.Forms.Open(FormType.SupportCreateTicketForm, new SupportCreateTicketContext.State {
                    Type = FeedBackTicketTypeId
                });
            }
            else {
                AppViewModel.Support.ShowConversation();
                AppViewModel.Restart();
            }
            AppModel.Advertising.ReportConversationShow();
        }

        public void OpenFaqForm() {
            if (!AppModel.MainThread.IsCurrent) {
                Log.Error("Cannot open Faq Form not from Main Thread!");
                return;
            }
            // The FAQ report is sent only when the help desk form opens, not for the native
            // fallback.
            if (CanUse) {
                AppViewModel.Forms.Open(FormType.FaqForm, new FaqFormContext.State {
                    Categories = AppViewModel.KayakoSupport.Faq
                });
                AppModel.Advertising.ReportFaqShow();
            }
            else {
                AppViewModel.Support.ShowFaqSection(null);
            }
        }

        public void RefreshTickets(Action action) {
            if (!CanUse) {
                return;
            }

            // Throws instead of loading so callers notice a missing InitConversion.
            if (!IsInited) {
                throw new ClientLogicException("KayakoManager is not initialized");
            }

            // The callback is attached with IfFinished, unlike IsInited in InitConversion, which
            // uses IfOk.
            new LoadUserTicketsCmd(this, User, Department)
                .IfFinished(cmd => {
                    if (action != null) {
                        action();
                    }
                })
                .Execute();
        }

        public void InitConversion(Action action) {
            if (!CanUse) {
                return;
            }

            // Sends the bundle id, the two-letter device language, the device guid and the game
            // user id; IsInited becomes true only through IfOk.
            new LoadUserCmd(this, BuildSettings.BundleIdentifier, AppModel.Settings.GetDeviceCulture().TwoLetterISOLanguageName, AppModel.Settings.KayakoDeviceGuid, AppModel.UserId.ToString())
                .IfOk(cmd => IsInited = true)
                .IfFinished(cmd => {
                    if (action != null) {
                        action();
                    }
                })
                .Execute();
        }

        public void TryLoadPosts(Ticket ticket) {
            // KnownPostId, the highest post id seen so far for this ticket, goes to the command.
            new LoadPostsCmd(this, ticket.Id, User, ticket.KnownPostId).Execute();
        }

        public void LoadFaq(string lang) {
            new LoadFaqCmd(this, _appId, lang).Execute();
        }

        public void CreateTicket(string subject, string message, int type) {
            // Metadata is rebuilt here so the ticket carries the player's current state and the
            // current breadcrumb text.
            UpdateMetadata();
            new CreateTicketCmd(this, subject, message, type, AppModel.Settings.GetDeviceCulture().TwoLetterISOLanguageName, Breadcrumbs.ToString(), _metadata).Execute();
        }

        public void AddPost(int ticketId, string message) {
            // The command gets the same list instance that ClearAttachment empties when the
            // command finishes.
            new AddPostCmd(this, ticketId, message, User, _imagePaths)
                .IfFinished(cmd => ClearAttachment())
                .Execute();
        }

        public void MarkAsUnread(int ticketId) {
            if (Tickets == null) {
                return;
            }

            Ticket ticket = Tickets.FirstOrDefault(item => item.Id == ticketId);
            if (ticket == null) {
                return;
            }

            // Only a read ticket flips, so repeated calls raise the count once; the tickets event
            // fires either way.
            if (ticket.IsRead) {
                ticket.IsRead = false;
                UpdateUnreadCount(UnreadCount + 1);
            }
            OnTicketsUpdated.Enqueue();
        }

        public static void LeaveBreadcrumbs(string breadcrumb) {
            Breadcrumbs.LeaveBreadcrumb(breadcrumb);
        }

        /// <summary>
        /// Returns null when there are no tickets or no match, otherwise the ticket's own posts
        /// list rather than a copy.
        /// </summary>
        public List<TicketPost> GetPostsByTicketId(int id) {
            if (Tickets == null) {
                return null;
            }

            var ticket = Tickets.FirstOrDefault(item => item.Id == id);
            return ticket == null ? null : ticket.Posts;
        }

        public Ticket GetTicketForPost(int postId) {
            // First ticket whose loaded posts contain the id; tickets with no posts are skipped.
            return Tickets == null ? null : Tickets.FirstOrDefault(item => item.Posts != null && item.Posts.Any(post => post.Id == postId));
        }

        public void ChooseAttachment(Action onError) {
            // The image picker opens only once storage or media permission is held or granted.
            CallWithRequestPermission(SupportNativeManager.ChooseImage, onError);
        }

        public void SetAttachment(string path) {
            _imagePaths.Add(path);
            OnAttachmentUpdated.Enqueue();
            Log.InfoFormat("KayakoSupportManager. Set attachment [path={0}]", path);
        }

        public void ClearAttachment() {
            _imagePaths.Clear();
            OnAttachmentUpdated.Enqueue();
        }

        public void LoadAttachment(int attachmentId, int postId, int ticketId, Action onError) {
            CallWithRequestPermission(() => {
                new LoadImageCmd(this, attachmentId, postId, ticketId).Execute();
            }, onError);
        }

        public void UpdateKnowledgebase(KnowledgebaseCategory knowledgebase) {
            Faq = knowledgebase;
        }

        /// <summary>
        /// Adds the ticket only if its id is new; an existing entry is neither replaced nor
        /// announced.
        /// </summary>
        public void UpdateTickets(Ticket ticket) {
            if (ticket == null) {
                return;
            }

            if (Tickets == null) {
                Tickets = new List<Ticket> { ticket };
                OnTicketsUpdated.Enqueue();
            }
            else if (!Tickets.Exists(item => item.Id == ticket.Id)) {
                Tickets.Add(ticket);
                OnTicketsUpdated.Enqueue();
            }
        }

        public void UpdateUnreadCount(int count) {
            // Equal counts do nothing; otherwise the count is stored even while inactive, but the
            // event waits for an active game.
            if (UnreadCount == count) {
                return;
            }
            UnreadCount = count;
            if (AppModel.IsActive) {
                OnReplyCountChange.Enqueue();
            }
        }

        public void InitKayakoClient() {
            // Built once from the device guid, API key, secret key and URL; later calls keep the
            // first client.
            if (Client == null) {
                Client = new KayakoRestApi.KayakoClient(AppModel.Settings.KayakoDeviceGuid, BuildSettings.KayakoApiKey, BuildSettings.KayakoSecretKey, BuildSettings.KayakoUrl);
            }
        }

        private void UpdateMetadata() {
            // Player fields are added only while the game is active, auth fields only when
            // credentials exist; with neither the dictionary stays empty. A missing map position
            // is written as "undefined".
            var data = new Dictionary<string, string>();

            if (AppModel.IsActive) {
                using (UserReadContext user = AppModel.ReadUserOrUseCurrent()) {
                    data.Add("PlayerId", user.Id.ToString());
                    data.Add("Name", user.Sector.Name);
                    data.Add("Level", user.Experience.Level.ToString());
                    data.Add("Coordinates", user.MapPos != null ? user.MapPos.ToString() : "undefined");
                    data.Add("DepositsCount", user.Stats.Deposits.Count.ToString());
                }

                data.Add("SegmentId", AppModel.Settings.GameServer.Segments.CurrentId.ToString());
            }

            if (AppModel.Settings.AuthServer != null && AppModel.Settings.AuthServer.Credentials != null) {
                data.Add("SocialId", AppModel.Settings.AuthServer.Credentials.SocialId.ToString());
                data.Add("ServerId", AppModel.Settings.AuthServer.Credentials.ClusterId.ToString());
                data.Add("AppName", BuildSettings.BundleIdentifier);
            }
            _metadata = data;
        }

        /// <summary>
        /// Orders posts by ascending id, placing null entries first.
        /// </summary>
        private static int PostsSort(TicketPost left, TicketPost right) {
            if (left == null) {
                return -1;
            }
            if (right == null) {
                return 1;
            }

            return left.Id.CompareTo(right.Id);
        }

        private void CallWithRequestPermission(Action onSuccess, Action onError) {
            // A null success action ends the call without requesting permission. If permission is
            // already held it runs at once; otherwise it runs after a grant, and onError, when
            // given, runs after a refusal.
            if (onSuccess == null) {
                return;
            }

            if (SupportNativeManager.HasPermissions()) {
                onSuccess();
            }
            else {
                SupportNativeManager.RequestPermissions(granted => {
                    if (granted) {
                        onSuccess();
                    }
                    else if (onError != null) {
                        onError();
                    }
                });
            }
        }
    }
}
