/*
 * The support forms are driven against an in-memory help desk, reached at the build's desk URL
 * through the support manager held by the view model. InitConversion waits for the device's desk
 * user to load, which ticket types and ticket creation need. NewTicket creates a feedback ticket
 * and waits until it appears in the manager's list. Subjects and titles carry a fresh GUID, so
 * each test finds its own items among those earlier tests left on the shared desk.
 */
using System.Linq;
using Assembly_CSharp.Tests.Session;
using Assets.Dependencies.Build;
using Assets.Dependencies.Kayako;
using Assets.Model.Base;
using Assets.ViewModel.Base;
using Assets.ViewModel.Base.Forms.Faq;
using Assets.ViewModel.Base.Forms.Mail;
using KayakoRestApi;
using KayakoRestApi.Core.Tickets;
using Xunit;

namespace Assembly_CSharp.Tests.Forms
{
    /// <summary>
    /// The help desk forms on the sign-in's support manager and the in-memory help desk: the
    /// ticket types to choose from, a new ticket, a ticket's dialog and the mail form's tickets.
    /// </summary>
    public class SupportFormsTests : FormJobs
    {
        private static KayakoSupportManager Support
        {
            get { return AppViewModel.KayakoSupport; }
        }

        /// <summary>
        /// The device's desk user loaded as the support forms do.
        /// </summary>
        private static void InitConversion()
        {
            // The callback sets this flag, and StepUntil advances the session until it is true.
            var done = false;
            SignedInSession.Run(() => Support.InitConversion(() => done = true));
            SignedInSession.StepUntil(() => done, "the desk user to load");
            // Once the callback has run, the manager must report that it is initialized.
            Assert.True(Support.IsInited);
        }

        private static Ticket NewTicket(string subject, string message)
        {
            SignedInSession.Run(() => Support.CreateTicket(subject, message, KayakoSupportManager.FeedBackTicketTypeId));
            // The ticket list can be null before it first loads, so both the null check and the
            // subject match are waited for.
            SignedInSession.StepUntil(() => Support.Tickets != null && Support.Tickets.Any(t => t.Subject == subject), "the ticket to be created");
            // Last picks the newest ticket if the subject occurs more than once.
            return Support.Tickets.Last(t => t.Subject == subject);
        }

        [Fact]
        public void TicketsFormOffersTheDesksTicketTypesAndOpensANewTicketOfTheChosenOne()
        {
            // A new type with id 7101 and a unique title is added before the desk user loads, so
            // the loaded types include it.
            HelpDesk.At(BuildSettings.KayakoUrl).AddTicketType(new TicketType { Id = 7101, Title = "Payments " + System.Guid.NewGuid() });
            InitConversion();
            // This is the title of the last type loaded, taken to be the one just added.
            var title = Support.TicketTypes.Last().Title;

            var tickets = OpenForm<SupportSelectionGroupContext>(FormType.SupportsTicketForm);

            var item = tickets.Items.Single(i => i.Title.Value == title);
            var create = OpenFormBy<SupportCreateTicketContext>(FormType.SupportCreateTicketForm, item.OnClick);
            // The id of the chosen type is expected to carry into the new ticket's state.
            Assert.Equal(7101, create.CurrentState.Type);
        }

        [Fact]
        public void SupportFormSendsAFeedbackTicketWithTheThemeAndDescription()
        {
            // Opening the support form also starts loading the desk user, which must finish before
            // the ticket is sent.
            var create = OpenFormBy<SupportCreateTicketContext>(FormType.SupportCreateTicketForm, () => Support.OpenSupportForm());
            SignedInSession.StepUntil(() => Support.IsInited, "the desk user to load");
            var subject = "Lost troops " + System.Guid.NewGuid();

            SignedInSession.Run(() =>
            {
                create.Theme.Set(subject);
                create.Description.Set("They vanished");
                create.OnSend();
            });

            SignedInSession.StepUntil(() => Support.Tickets != null && Support.Tickets.Any(t => t.Subject == subject), "the ticket to be created");
            var ticket = Support.Tickets.Single(t => t.Subject == subject);
            // A ticket sent from this form gets the feedback type, and its description becomes the
            // last post.
            Assert.Equal(KayakoSupportManager.FeedBackTicketTypeId, ticket.TypeId);
            Assert.Equal("They vanished", ticket.LastPost.Contents);
        }

        [Fact]
        public void TheMailFormsSupportTabOfANewDeskUserOpensWithNoTicketsAndTheMailFormOpensAgain()
        {
            // A device that the desk has not met, whose run has started the support as the sign-in
            // does and not loaded its desk user yet.
            SignedInSession.Run(() =>
            {
                // Removing the saved device GUID and the client makes the desk treat this as a
                // device it has not met. Reset and Init then start the support over without
                // loading the desk user.
                AppModel.Settings.Cloud.DeleteKey("KayakoDeviceGuid");
                Support.Client = null;
                Support.Reset();
                Support.Init();
            });
            var mail = OpenForm<MailFormContext>(FormType.MailForm);

            // Tab index 3 selects the support tab, the one the assertions below read.
            SignedInSession.Run(() => mail.GlobalTabIndex.Set(3));
            SignedInSession.StepUntil(() => Support.IsInited, "the desk user to load");
            // One more frame lets the tab react to the loaded, empty ticket list.
            SignedInSession.StepFrames(1);

            Assert.Empty(Support.Tickets);
            Assert.False(mail.SupportTab.HaveTickets.Value);
            // The form is closed and opened again, to check that it still opens after this state.
            SignedInSession.Run(() => AppViewModel.Forms.Close());
            SignedInSession.StepUntil(() => AppViewModel.Forms.FormsCount == 0, "the mail form to close");
            OpenForm<MailFormContext>(FormType.MailForm);
        }

        [Fact]
        public void DialogFormShowsTheTicketsPostsAndSendsTheTypedMessage()
        {
            InitConversion();
            var ticket = NewTicket("Dialog " + System.Guid.NewGuid(), "first words");
            // The reply is added on the desk's side, so the dialog has to load it as a second
            // post.
            HelpDesk.At(BuildSettings.KayakoUrl).Reply(ticket.Id, "We looked into it");

            var dialog = OpenForm<SupportDialogFormContext>(FormType.SupportDialogForm, ticket);
            SignedInSession.StepUntil(() => dialog.Posts.Count == 2, "the reply to load");
            Assert.Equal(new[] { "first words", "We looked into it" }, dialog.Posts.Select(p => p.MessageText.Value));
            // The reply from the desk is marked as a message from the other side.
            Assert.True(dialog.Posts[1].IsNpcMessage.Value);

            SignedInSession.Run(() =>
            {
                // The padding around the message is expected to be trimmed from the post.
                dialog.Message.Set("  thanks  ");
                dialog.OnSend();
            });

            SignedInSession.StepUntil(() => dialog.Posts.Count == 3, "the message to be posted");
            Assert.Equal("thanks", dialog.Posts[2].MessageText.Value);
            // After sending, the input field is cleared.
            Assert.Equal("", dialog.Message.Value);
        }

        [Fact]
        public void DialogFormKeepsItsTicketsPostsWhenAnotherTicketsReplyLoads()
        {
            InitConversion();
            var ticket = NewTicket("Dialog " + System.Guid.NewGuid(), "my words");
            // A second ticket gets its own reply, which is loaded while the first ticket's dialog
            // is open.
            var other = NewTicket("Other " + System.Guid.NewGuid(), "other words");
            HelpDesk.At(BuildSettings.KayakoUrl).Reply(other.Id, "About the other one");
            var dialog = OpenForm<SupportDialogFormContext>(FormType.SupportDialogForm, ticket);
            SignedInSession.StepUntil(() => dialog.Posts.Count == 1, "the posts to load");

            // This loads the other ticket's posts, which must not replace the open dialog's posts.
            SignedInSession.Run(() => Support.TryLoadPosts(other));
            SignedInSession.StepUntil(() => Support.GetPostsByTicketId(other.Id)?.Count == 2, "the other ticket's reply to load");
            // Two more frames let any update from that load reach the dialog before it is checked.
            SignedInSession.StepFrames(2);

            // The dialog still lists only its own ticket's single post.
            Assert.Equal(new[] { "my words" }, dialog.Posts.Select(p => p.MessageText.Value));
        }
    }
}
