/*
 * Loads a user's tickets in a department, then on the main thread marks which ones are unread,
 * publishes the unread count and stores the tickets. Read state compares each ticket's last post
 * with the post id remembered in settings.
 */
using System.Collections.Generic;
using Assets.Model.Base;
using Assets.Model.Base.Common.Errors;
using KayakoRestApi.Core.Tickets;

namespace Assets.Dependencies.Kayako.Commands
{
    public class LoadUserTicketsCmd : BaseKayakoCmd
    {
        private readonly int _kayakoUserId;
        private readonly int _departmentId;
        private readonly ISupport _support;

        public LoadUserTicketsCmd(ISupport support, int kayakoUserId, int departmentId):base("LoadUserTickets")
        {
            _support = support;
            _kayakoUserId = kayakoUserId;
            _departmentId = departmentId;
        }

        protected override void Action()
        {
            if (_support == null) { return; }
            try
			{                
                var result = _support.Client.Extensions.GetTickets(_kayakoUserId, _departmentId);
				// The network call runs here, but unread marking and the support update are
				// dispatched or queued to the main thread.
				AppModel.MainThread.DispatchOrEnqueue("Kayako.UpdateTickets", () =>
				{
                    UpdateUnread(result);
					_support.UpdateTickets(result);
				});
            }
            catch (System.InvalidOperationException e)
            {
                // Only InvalidOperationException is wrapped, with the command name added; other
                // exceptions propagate unchanged.
                throw new ClientLogicException(string.Format("{0}: {1}", "Kayako LoadUserTicketsCmd", e.Message), e);
            }
        }

        private void UpdateUnread(IEnumerable<Ticket> tickets)
        {
            if (tickets == null) { return; }
            var knownPostIds = AppModel.Settings.KayakoKnownPostsIds;
            var toSave = new Dictionary<int, int>();
            int count = 0;
            foreach (var t in tickets)
            {
                if (knownPostIds.ContainsKey(t.Id))
                {
                    // A ticket counts as read when its last post is the remembered one or was not
                    // written by an administrator; for example, remembered 10 and admin last post
                    // 12 means unread.
                    t.IsRead = t.LastPost.Id == knownPostIds[t.Id] || !t.LastPost.IsAdministrator;
                    if (!t.IsRead)
                    {
                        count++;
                    }
                    // The remembered id is kept rather than advanced, so an unread ticket stays
                    // unread until something else updates settings.
                    toSave.Add(t.Id, knownPostIds[t.Id]);
                }
                else
                {
                    // A ticket seen for the first time records its current last post as its
                    // baseline and does not add to the count.
                    toSave.Add(t.Id, t.LastPost.Id);
                }
            }
            // The settings map is replaced wholesale, so ids of tickets no longer returned are
            // forgotten.
            AppModel.Settings.KayakoKnownPostsIds = toSave;
            _support.UpdateUnreadCount(count);
        }
    }
}
