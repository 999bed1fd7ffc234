using System.Linq;
using Assets.Model.Base;
using Assets.Model.Base.Gameplay;
using Assets.Model.Base.Gameplay.Alliances.Data;
using Assets.ViewModel.Base.Common.Contextes;
using Assets.ViewModel.Base.Common.Contextes.Core;
using Assets.ViewModel.Base.Forms.Clans.ClanBoard;

namespace Assets.ViewModel.Base.Forms.Clans
{
    /// <summary>
    /// The clan's global events tab: one row per wall message of the global events group, the
    /// soonest event first. Opening the tab marks those messages read.
    /// </summary>
    public class ClanGlobalEventsContext : RefreshableContext
    {
        public readonly Collection<GlobalEventItemContext> Events = new Collection<GlobalEventItemContext>();
        public readonly BoolProperty IsEmpty = new BoolProperty();

        protected override void OnEnabled()
        {
            ClanHelpEventsContext.MarkGroupsAsRead(WallMessageGroupId.GlobalEvents);
        }

        protected override void Subscribe(UserReadContext user)
        {
            Subscriber.Enable(user.Alliance.Wall.MessagesCollectionChanged);
        }

        protected override void Refresh(UserReadContext user)
        {
            var messages = user.Alliance.Wall.GetMessages(WallMessageGroupId.GlobalEvents)
                .OrderBy(m => m.EventTime ?? System.DateTime.MaxValue)
                .ThenBy(m => m.Id)
                .ToList();
            Events.Set(messages.Select(m => new GlobalEventItemContext(m.Id)).ToList());
            IsEmpty.Set(messages.Count == 0);
        }
    }
}
