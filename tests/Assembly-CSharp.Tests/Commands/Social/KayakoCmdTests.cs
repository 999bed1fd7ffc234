/*
 * Runs the help desk commands on the application's support manager against the in-memory desk
 * found at the build's help desk address, and checks what the manager holds afterwards. LoadUser
 * must run first: it initializes the client and sets the manager's User and Department, which the
 * ticket, post and metadata commands take as arguments. NewTicket calls it and returns the
 * manager's last ticket. Desk.Reply adds a staff post directly to the desk, so later loads have
 * something new to find. Some commands finish on later frames, so tests step frames or step until
 * a log line appears.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Assembly_CSharp.Tests.Session;
using Assets.Dependencies.Build;
using Assets.Dependencies.Kayako;
using Assets.Dependencies.Kayako.Commands;
using Assets.Model.Base;
using Assets.ViewModel.Base;
using KayakoRestApi;
using KayakoRestApi.Core.Knowledgebase;
using KayakoRestApi.Core.Tickets;
using Xunit;

namespace Assembly_CSharp.Tests.Commands.Social
{
	/// <summary>
	/// The help desk commands, run on the program's support manager against the in-memory desk at
	/// the build's help desk address: the device's user, tickets, posts, attachments, metadata and
	/// the knowledge base.
	/// </summary>
	[Collection("Shared model state")]
	public class KayakoCmdTests : IClassFixture<FreshStart>
	{
		private static KayakoSupportManager Support
		{
			// This manager is shared, so tickets from earlier tests remain in it.
			get { return AppViewModel.KayakoSupport; }
		}

		private static HelpDesk Desk
		{
			// Looked up on each access by the build's address; this is the same desk the manager's
			// client talks to.
			get { return HelpDesk.At(BuildSettings.KayakoUrl); }
		}

		/// <summary>
		/// The device's help desk user loaded as the support form does, on the sign-in's client.
		/// </summary>
		private static void LoadUser()
		{
			// The client is initialized before the load command, which uses it.
			SignedInSession.Run(() => Support.InitKayakoClient());
			// The language is the device culture's two-letter code and the guid is the device's
			// stored one, so repeated loads identify the same desk user.
			var lang = SignedInSession.Run(() => AppModel.Settings.GetDeviceCulture().TwoLetterISOLanguageName);
			var guid = SignedInSession.Run(() => AppModel.Settings.KayakoDeviceGuid);
			Assert.True(SignedInSession.Execute(() => new LoadUserCmd(Support, BuildSettings.BundleIdentifier, lang, guid, AppModel.UserId.ToString())));
		}

		private static Ticket NewTicket(string subject)
		{
			LoadUser();
			Assert.True(SignedInSession.Execute(() => new CreateTicketCmd(Support, subject, "first words", KayakoSupportManager.FeedBackTicketTypeId, "en", "crumbs", new Dictionary<string, string> { { "Level", "3" } })));
			// Last() assumes the create command added the new ticket at the end of the manager's
			// list.
			return Support.Tickets.Last();
		}

		private static void LoadTickets()
		{
			Assert.True(SignedInSession.Execute(() => new LoadUserTicketsCmd(Support, Support.User, Support.Department)));
			// One frame is stepped after the command so the loaded tickets are in place before
			// they are read.
			SignedInSession.StepFrames(1);
		}

		[Fact]
		public void LoadingTheUserGivesTheSupportTheDevicesDeskUserAndDepartment()
		{
			LoadUser();
			var user = Support.User;

			// Loading again with the same device guid must return the same user, not a new one.
			LoadUser();

			Assert.NotEqual(0, user);
			Assert.Equal(user, Support.User);
			Assert.NotEqual(0, Support.Department);
		}

		[Fact]
		public void CreatingATicketAddsItWithTheMessageAsItsLastPost()
		{
			var ticket = NewTicket("Lost troops");

			Assert.Equal("Lost troops", ticket.Subject);
			Assert.Equal(KayakoSupportManager.FeedBackTicketTypeId, ticket.TypeId);
			Assert.Equal("first words", ticket.LastPost.Contents);
		}

		[Fact]
		public void LoadingTicketsMarksOnesWithANewStaffReplyUnreadAndCountsThem()
		{
			var ticket = NewTicket("Unread reply");
			LoadTickets();
			// The reply is added after the first load, so the second load finds a post the client
			// has not seen yet.
			Desk.Reply(ticket.Id, "We looked into it");

			LoadTickets();

			var loaded = Support.Tickets.Single(t => t.Id == ticket.Id);
			Assert.False(loaded.IsRead);
			// UnreadCount must equal the number of unread tickets in the whole list, including
			// tickets left by other tests.
			Assert.Equal(Support.Tickets.Count(t => !t.IsRead), Support.UnreadCount);
		}

		[Fact]
		public void LoadingPostsAfterTheKnownOneAddsTheNewOnesToTheTicket()
		{
			var ticket = NewTicket("Posts");
			// The first load has no known post id and sets the ticket's KnownPostId.
			Assert.True(SignedInSession.Execute(() => new LoadPostsCmd(Support, ticket.Id, Support.User)));
			var reply = Desk.Reply(ticket.Id, "A reply");

			// Passing KnownPostId fetches only later posts, after which KnownPostId moves to the
			// reply's id.
			Assert.True(SignedInSession.Execute(() => new LoadPostsCmd(Support, ticket.Id, Support.User, ticket.KnownPostId)));

			Assert.Equal(new[] { "first words", "A reply" }, Support.GetPostsByTicketId(ticket.Id).Select(p => p.Contents));
			Assert.Equal(reply.Id, ticket.KnownPostId);
		}

		[Fact]
		public void PostWithAnImageIsAddedAndTheImageLoadsIntoTheViewer()
		{
			var ticket = NewTicket("Screenshot");
			var image = Path.Combine(Path.GetTempPath(), "kayako-shot-" + ticket.Id + ".png");
			// Three bytes are enough, because the content is compared byte for byte after the
			// round trip.
			File.WriteAllBytes(image, new byte[] { 1, 2, 3 });

			Assert.True(SignedInSession.Execute(() => new AddPostCmd(Support, ticket.Id, "see this", Support.User, new List<string> { image })));
			var post = Support.GetPostsByTicketId(ticket.Id).Single(p => p.Contents == "see this");
			var attachment = post.Attachments.Single();

			// The log count is taken first so that only lines written after it are searched.
			var mark = ConsoleLog.Instance.Count;
			Assert.True(SignedInSession.Execute(() => new LoadImageCmd(Support, attachment.Id, post.Id, ticket.Id)));
			// The viewer opening shows up as a logged OpenURL with a file URL, and stepping stops
			// once that line appears.
			SignedInSession.StepUntil(() => ConsoleLog.Instance.Since(mark).Contains("Application.OpenURL: file://"), "the image to open");
			// The image is expected in the temporary cache under its original file name.
			var shown = Path.Combine(SignedInSession.Run(() => UnityEngine.Application.temporaryCachePath), Path.GetFileName(image));
			Assert.Equal(new byte[] { 1, 2, 3 }, File.ReadAllBytes(shown));
		}

		[Fact]
		public void MetadataIsUpdatedOnTheUsersOwnTicketOnly()
		{
			var ticket = NewTicket("Metadata");

			Assert.True(SignedInSession.Execute(() => new UpdateMetadataCmd(Support, new Dictionary<string, string> { { "Level", "4" } }, "more crumbs", Support.User, ticket.Id)));
			// A user id offset by 1000 is not the ticket's owner, so this update fails.
			Assert.False(SignedInSession.Execute(() => new UpdateMetadataCmd(Support, new Dictionary<string, string>(), "", Support.User + 1000, ticket.Id)));
		}

		[Fact]
		public void FaqPutsTheArticlesUnderTheirCategoriesAndASingleTopCategoryAtTheRoot()
		{
			SignedInSession.Run(() => Support.InitKayakoClient());
			// Category 2 has parent 1 and the article sits in 2, which gives one top category
			// holding one subcategory with one article.
			Desk.AddCategory(BuildSettings.BundleIdentifier, "de", new KnowledgebaseCategory { Id = 1, Title = "Battles" });
			Desk.AddCategory(BuildSettings.BundleIdentifier, "de", new KnowledgebaseCategory { Id = 2, Title = "Troops", ParentKnowledgebaseCategoryId = 1 });
			Desk.AddArticle(BuildSettings.BundleIdentifier, "de", new KnowledgebaseArticle { Subject = "Healing", Categories = new[] { 2 } });

			Assert.True(SignedInSession.Execute(() => new LoadFaqCmd(Support, BuildSettings.BundleIdentifier, "de")));

			// With a single top category, Faq is that category itself, with nothing wrapped around
			// it.
			Assert.Equal("Battles", Support.Faq.Title);
			var troops = Support.Faq.Subcategories.Single();
			Assert.Equal("Troops", troops.Title);
			Assert.Equal("Healing", troops.Articles.Single().Subject);
		}
	}
}
