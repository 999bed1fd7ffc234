using Assets.ViewModel.Base.Common.Contextes;
using Assets.ViewModel.Base.Common.Contextes.Core;
using AppModel = Assets.Model.Base.AppModel;

namespace Assets.ViewModel.Base.Forms.Mail
{
    /// <summary>
    /// Mail window with five tabs; the badges are refreshed from message and ticket events.
    /// </summary>
    public class MailFormContext : FormContext<MailFormContext>
    {
        public readonly IntProperty GlobalTabIndex = new IntProperty(0);
        public readonly MailDialogsTabContext DialogsTab = new MailDialogsTabContext();
        public readonly MailNewsTabContext NewsTab = new MailNewsTabContext();
        public readonly MailContactsTabContext ContactsTab = new MailContactsTabContext();
        public readonly MailBlackListTabContext BlackListTab = new MailBlackListTabContext();
        public readonly Faq.SupportFormContext SupportTab = new Faq.SupportFormContext();

        public readonly BoolProperty DialogsBadgeIsNeeded = new BoolProperty();
        public readonly StringProperty UnreadDialogsCount = new StringProperty();

        public readonly IntProperty UnreadTicketsCount = new IntProperty();

        public readonly BoolProperty NewsBadgeIsNeeded = new BoolProperty();
        public readonly StringProperty NewsUnreadCount = new StringProperty();

        public MailFormContext()
        {
        }

        protected override void Initialize(Model.Base.Gameplay.UserReadContext user)
        {
            base.Initialize(user);
            TitleText.SetLocalizedValue("forms-formMessages_title");
            // Tab changes are watched so the support tab loads only when it is shown.
            GlobalTabIndex.OnChange += OnTabHeaderClick;
        }

        protected override void Subscribe(Model.Base.Gameplay.UserReadContext user)
        {
            Subscriber.Enable(user.Messages.OnMessagesChanged);
            Subscriber.Enable(user.CommonData.OnTicketsUpdated);
        }

        protected override void Refresh(Model.Base.Gameplay.UserReadContext user)
        {
            int unreadDialogsCount = user.Messages.UnreadDialogsCount;
            // A badge appears only for a positive count; zero hides it but the text is still set.
            DialogsBadgeIsNeeded.Set(unreadDialogsCount > 0);
            UnreadDialogsCount.Set(unreadDialogsCount);

            int unreadGlobalMessagesCount = user.Messages.GetGlobalMessagesUnreadCount();
            NewsBadgeIsNeeded.Set(unreadGlobalMessagesCount > 0);
            NewsUnreadCount.Set(unreadGlobalMessagesCount);

            // Tickets have only a count and no separate badge flag.
            UnreadTicketsCount.Set(user.CommonData.GetUnreadedTicketsCount());
        }

        // здесь реализуется открытие необходимой вкладки
        public void OnTabHeaderClick()
        {
            // Index 3 is the support tab, fifth in the tab order used here counting from zero; any
            // other tab needs no extra setup.
            if (GlobalTabIndex.Value != 3) return;
            SupportTab.Initialize();
        }
    }
}
