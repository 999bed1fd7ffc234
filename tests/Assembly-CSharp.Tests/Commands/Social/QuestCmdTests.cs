/*
 * Tests the quest commands against a user whose quests are put in directly by OpenQuest, which
 * adds a definition with a gold reward and an in-progress state, optionally carrying a trigger
 * offer. Most commands are checked through the request they send. CloseQuestContext and the
 * trigger offer show changes the client makes at once and undoes on refusal. Gold and IsOpen read
 * the user through a read handle. Because model state is shared, counts and gold are read before
 * each action and compared as differences, and each test uses its own quest ids.
 */
using System.Collections.Generic;
using System.Linq;
using Assembly_CSharp.Tests.Session;
using Assets.Model.Base;
using Assets.Model.Base.Common.Errors;
using Assets.Model.Base.Gameplay.Common;
using Assets.Model.Base.Gameplay.Quests;
using Assets.Model.Base.Gameplay.Quests.Completions;
using Assets.Model.Base.Gameplay.Quests.Data;
using Assets.Model.Base.Gameplay.Quests.GlobalMissions;
using Assets.Model.Base.Gameplay.Troops;
using Xunit;

namespace Assembly_CSharp.Tests.Commands.Social
{
	/// <summary>
	/// The quest commands: starting, completing and closing quests, with the rewards and states
	/// the client changes itself and puts back when the server refuses.
	/// </summary>
	[Collection("Shared model state")]
	public class QuestCmdTests : IClassFixture<FreshStart>
	{
		/// <summary>
		/// An opened quest of the user with its definition, as a sign-in or refresh brings them.
		/// </summary>
		private static QuestState OpenQuest(int questId, double goldReward = 0, UserPromotionOffer offer = null)
		{
			// The changes are made inside an edit handle that is disposed before the state is
			// returned for commands to use.
			return SignedInSession.Run(() =>
			{
				using (var user = AppModel.EditUser())
				{
					// The quest id doubles as the prototype id, and gold is the only bonus.
					user.Quests.Update(new List<Quest> { new Quest { Id = questId, PrototypeId = questId, Bonuses = new QuestBonuses { Resources = new Resources { GoldMoney = goldReward } } } });
					var state = new QuestState { QuestId = questId, PrototypeId = questId, StateId = QuestStateId.InProgress };
					if (offer != null)
					{
						// Tests keep the same offer object, so they can see state changes the
						// command makes on it.
						state.DepositDiscount = new QuestDepositDiscount { PromotionOffer = offer };
					}
					user.Quests.AddState(state);
					return state;
				}
			});
		}

		private static double Gold()
		{
			return SignedInSession.Run(() => { using (var user = AppModel.ReadUser()) return user.Resources.Raw.GoldMoney; });
		}

		private static bool IsOpen(int questId)
		{
			return SignedInSession.Run(() => { using (var user = AppModel.ReadUser()) return user.Quests.HasOpenState(questId); });
		}

		[Fact]
		public void StartQuestSendsTheQuestId()
		{
			Assert.True(SignedInSession.Execute(() => new StartQuestCmd(42)));
			Assert.Equal(42, (int)Sent.Value("StartQuest")["i"]);
		}

		[Fact]
		public void CloseQuestSendsTheQuestAndTheChosenBonuses()
		{
			var state = OpenQuest(9201);
			Assert.True(SignedInSession.Execute(() => new CloseQuestCmd(state, new List<int> { 3, 4 })));

			var sent = Sent.Value("CloseQuest");
			Assert.Equal(9201, (int)sent["i"]);
			Assert.Equal(new[] { 3, 4 }, sent["b"].Select(b => (int)b));
		}

		[Fact]
		public void ClosedQuestsGiveTheirRewardsAtOnceAndGoInOneRequestOnFlush()
		{
			var first = OpenQuest(9211, 30);
			var second = OpenQuest(9212, 12);
			var gold = Gold();
			var calls = Sent.Count("CloseQuests");
			// Collects closes without sending anything until Flush.
			var context = new CloseQuestContext();

			SignedInSession.Run(() =>
			{
				context.AddQuest(first);
				context.AddQuest(second);
			});
			// Adding both quests pays 30 + 12 = 42 gold at once and removes the open state, before
			// any request has gone out.
			Assert.Equal(gold + 42, Gold());
			Assert.False(IsOpen(9211));
			Assert.Equal(calls, Sent.Count("CloseQuests"));

			SignedInSession.Run(() => context.Flush());
			// Background commands are allowed again once the batched request has been answered.
			SignedInSession.StepUntil(() => AppModel.BackgroundGameCmdAllowed, "the closes to be answered");
			Assert.Equal(calls + 1, Sent.Count("CloseQuests"));
			// One CloseQuests request carries both quests, in the order they were added.
			Assert.Equal(new[] { 9211, 9212 }, Sent.Value("CloseQuests")["q"].Select(q => (int)q["i"]));
			// Acceptance by the server leaves the gold unchanged.
			Assert.Equal(gold + 42, Gold());
		}

		[Fact]
		public void RefusedClosesPutTheQuestsAndTheirRewardsBack()
		{
			var state = OpenQuest(9213, 30);
			var gold = Gold();
			var context = new CloseQuestContext();
			SignedInSession.Run(() => context.AddQuest(state));
			Assert.Equal(gold + 30, Gold());

			SignedInSession.SetNextFault("CloseQuests", ErrorCode.Generic_ObjectNotFound, "refused");
			SignedInSession.Run(() => context.Flush());
			// Waits until quest 9213 is open again, which shows the refused close was undone.
			SignedInSession.StepUntil(() => Alliances.AllianceCalls.ReadHere(u => u.Quests.HasOpenState(9213)), "the refused close to be undone");
			// The 30 gold paid when the quest was added is taken back.
			Assert.Equal(gold, Gold());
		}

		[Fact]
		public void TryingToCompleteAQuestCountsAnAttemptAndWaitsBeforeTheNext()
		{
			var state = OpenQuest(9221);
			SignedInSession.SetNextAnswer("TryCompleteQuest", "true");
			var calls = Sent.Count("TryCompleteQuest");

			TryCompleteQuestWithCounterCmd cmd = null;
			Assert.True(SignedInSession.Execute(() => cmd = new TryCompleteQuestWithCounterCmd(state, QuestCompletionByClientCode.OpenRatings, 17)));
			// The answer "true" becomes the command's Dto.
			Assert.True(cmd.Dto);
			// The completion code is expected as 6 under "c", and the parameter 17 goes as "p".
			Assert.Equal(new[] { 6, 17 }, new[] { "c", "p" }.Select(k => (int)Sent.Value("TryCompleteQuest")[k]));
			Assert.Equal(1, state.Attempts);

			// Five seconds must pass before the second attempt.
			Assert.False(SignedInSession.Execute(() => new TryCompleteQuestWithCounterCmd(state, QuestCompletionByClientCode.OpenRatings, 17)));
			// The refused second attempt sends nothing and leaves Attempts at 1.
			Assert.Equal(calls + 1, Sent.Count("TryCompleteQuest"));
			Assert.Equal(1, state.Attempts);
		}

		[Fact]
		public void TroopsBuiltInBatchesTryTheQuestOnceTheirSumReachesTheCount()
		{
			var state = OpenQuest(9226);
			// Five troops of the type are required and three are already built.
			state.Completions = new List<QuestCompletion> { new QuestCompletion { StateId = QuestCompletionStateId.InProgress, ByTroops = new QuestCompletionByTroops { TroopsTypeId = TroopsTypeId.InfantryUnit1, CountRequired = 5, CountBuilt = 3, StrictTypeMatch = true } } };
			SignedInSession.SetNextAnswer("TryCompleteQuest", "true");
			var calls = Sent.Count("TryCompleteQuest");

			// Two more built troops make 3 + 2 = 5, which reaches the count and triggers a try
			// request.
			SignedInSession.Run(() => { using (var user = AppModel.EditUser()) QuestCompletionByTroops.TryComplete(user, TroopsTypeId.InfantryUnit1, 2); });

			// The try request goes out on a later frame, so stepping waits for it.
			SignedInSession.StepUntil(() => Sent.Count("TryCompleteQuest") == calls + 1, "the quest to be tried");
			Assert.Equal(5, state.Completions[0].ByTroops.CountBuilt);
		}

		[Fact]
		public void TriggerOfferIsMarkedReadAtOnceAndPutBackWhenTheServerRefuses()
		{
			var offer = new UserPromotionOffer { OfferId = 5501, TypeId = PromotionOfferTypeId.Trigger, State = TriggerPromotionStateId.New };
			OpenQuest(9231, offer: offer);

			Assert.True(SignedInSession.Execute(() => new MarkTriggerPromotionReadCmd(offer)));
			Assert.Equal(5501, (long)Sent.Value("MarkTriggerPromotionRead"));
			// The state becomes IsRead as soon as the command runs.
			Assert.Equal(TriggerPromotionStateId.IsRead, offer.State);

			// Reset to New so the refusal can be seen restoring it.
			offer.State = TriggerPromotionStateId.New;
			SignedInSession.SetNextFault("MarkTriggerPromotionRead", ErrorCode.Generic_NotEnoughResources, "refused");
			Assert.False(SignedInSession.Execute(() => new MarkTriggerPromotionReadCmd(offer)));
			// After the fault the state goes back to what it was before the command.
			Assert.Equal(TriggerPromotionStateId.New, offer.State);
		}

		[Fact]
		public void RefreshingDailyQuestsAsksTheServer()
		{
			var calls = Sent.Count("RefreshDailyQuests");
			Assert.True(SignedInSession.Execute(() => new RefreshDailyQuestsCmd()));
			Assert.Equal(calls + 1, Sent.Count("RefreshDailyQuests"));
		}

		[Fact]
		public void CompletedWizardIsSentOnceAndKeptByTheUser()
		{
			var calls = Sent.Count("AddCompletedWizard");

			Assert.True(SignedInSession.Execute(() => new AddCompletedWizardCmd(WizardKindId.Hospital)));
			// Hospital goes out as 3 in a bare list, and the user keeps it as completed.
			Assert.Equal(new[] { 3 }, Sent.Body("AddCompletedWizard").Select(w => (int)w));
			Assert.True(SignedInSession.Run(() => { using (var user = AppModel.ReadUser()) return user.Quests.IsWizardCompleted(WizardKindId.Hospital); }));

			// Already completed: nothing more to tell the server.
			Assert.True(SignedInSession.Execute(() => new AddCompletedWizardCmd(WizardKindId.Hospital)));
			// Only the first command made a request.
			Assert.Equal(calls + 1, Sent.Count("AddCompletedWizard"));
		}

		[Fact]
		public void OpeningATreasureBoxSendsTheBoxAndReadsTheDiscount()
		{
			SignedInSession.SetNextAnswer("OpenTreasureBox", "{\"s\":true,\"d\":25}");

			OpenTreasureBoxCmd cmd = null;
			Assert.True(SignedInSession.Execute(() => cmd = new OpenTreasureBoxCmd(2, 9241)));

			// Box 2 and prototype 9241 are sent as "b" and "p".
			Assert.Equal(new[] { 2, 9241 }, new[] { "b", "p" }.Select(k => (int)Sent.Value("OpenTreasureBox")[k]));
			// "s" true is read as IsFirstTry and "d" as the discount percentage.
			Assert.True(cmd.Response.Value.IsFirstTry);
			Assert.Equal(25, cmd.Response.Value.DiscountPercentage);
		}

		[Fact]
		public void GlobalMissionUiDataIsFetchedOnceThenReadFromTheCache()
		{
			// One answer holds data for both missions, keyed by mission id.
			SignedInSession.SetNextAnswer("GetGlobalMissionClientDataRequest", "{\"gmd\":{\"9251\":{\"n\":\"Convoy\"},\"9252\":{\"n\":\"Siege\"}}}");
			var calls = Sent.Count("GetGlobalMissionClientDataRequest");

			GetGlobalMissionUiDataCmd first = null, second = null;
			Assert.True(SignedInSession.Execute(() => first = new GetGlobalMissionUiDataCmd(9251)));
			Assert.True(SignedInSession.Execute(() => second = new GetGlobalMissionUiDataCmd(9252)));

			// The second command finds 9252 in the cache the first one filled, and sends nothing.
			Assert.Equal(calls + 1, Sent.Count("GetGlobalMissionClientDataRequest"));
			Assert.Equal("Convoy", first.Dto.ObjectName);
			Assert.Equal("Siege", second.Dto.ObjectName);
		}
	}
}
