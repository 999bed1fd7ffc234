/*
 * A form view-model that shows one league's leaderboard for a global mission, either as the full
 * ranking or as the current user's own row, along with the user's place, the league name and the
 * deadline timer. Refresh first fills the header in one of two ways: from the user's live quest
 * state, or, for a finished mission, from the league ids carried in State. Both ways set
 * _userLeague and ask the server for the user's position. _showMe then picks which list to load,
 * and OnActionButtonPressed loads the other list and flips the flag.
 */
using System.Collections.Generic;
using System.Globalization;
using Assets.Model.Base;
using Assets.Model.Base.Common.Localization;
using Assets.Model.Base.Gameplay;
using Assets.Model.Base.Gameplay.Alliances.Data;
using Assets.Model.Base.Gameplay.Quests.Completions;
using Assets.Model.Base.Gameplay.Quests.Data;
using Assets.Model.Base.Gameplay.Ratings;
using Assets.Model.Base.Gameplay.Ratings.GlobalMission;
using Assets.Model.Base.Gameplay.Static;
using Assets.ViewModel.Base.Common.Contextes;
using Assets.ViewModel.Base.Common.Contextes.Core;
using Assets.ViewModel.Base.Forms.Embassy;
using Assets.ViewModel.Base.Forms.Rating;
using Assets.Views.Base.Common.Misc;


namespace Assets.ViewModel.Base.Forms.GlobalMission
{
	public class GlobalMissionRatingDetailesContext : FormContext<GlobalMissionRatingDetailesContext.State>
	{
		/// <summary>
		/// These are the form arguments. When both league ids are set, the mission is shown as
		/// finished, using these values rather than the live quest state.
		/// </summary>
		public class State
		{
			public int QuestPrototypeId;
			public int? GlobalMissionLeagueId;
			public int? GlobalMissionLeagueUiId;
			public bool? IsAllianceGlobalMission;
		}

		private int _questId;
		private bool _showMe;
		public readonly Collection<RatingItemContext> RatingItems = new Collection<RatingItemContext>();
		public readonly Collection<AllaincesListItemContext> AllianceRatingItems = new Collection<AllaincesListItemContext>();
		public readonly DoubleProperty Timer = new DoubleProperty();
		public readonly BoolProperty IsLoading = new BoolProperty(false);
		public readonly StringProperty UserLeagueName = new StringProperty();
		public readonly StringProperty MyRating = new StringProperty();
		public readonly StringProperty ActionButtonText = new StringProperty();
		public readonly BoolProperty IsCompletingState = new BoolProperty(false);
		public readonly BoolProperty IsComplited = new BoolProperty(false);
		public readonly BoolProperty IsAllianceGM = new BoolProperty(false);
		public readonly BoolProperty HasAlliance = new BoolProperty(false);

		/// <summary>
		/// This is 1 until one of the Fill methods overwrites it. If FillGlobalMission returns
		/// early because there is no quest state, quest or completion, the previous league, or 1,
		/// is used for the rating request.
		/// </summary>
		private int _userLeague = 1;
		private string _color = "FFFFFF";

		public GlobalMissionRatingDetailesContext()
		{
		}

		protected override void Initialize(UserReadContext user)
		{
			base.Initialize(user);
			CanGoBack.Set(true);
		}

		protected override void Refresh(UserReadContext user)
		{
			// A null flag counts as a player mission.
			IsAllianceGM.Set(CurrentState.IsAllianceGlobalMission.HasValue && CurrentState.IsAllianceGlobalMission.Value);
			HasAlliance.Set(user.Alliance.HasAlliance);
			// The "??" placeholder, wrapped in a colour tag, stays shown until the command started
			// by SetUpRatings returns the real place.
			MyRating.Set(Localizer.Instance.Localize("forms-GlobalMission-ratingPlace", string.Format("{0}{1}{2}", "[82BDF9]", "??", "[-]")));
			if (CurrentState.GlobalMissionLeagueId.HasValue && CurrentState.GlobalMissionLeagueUiId.HasValue)
			{
				FillOldGlobalMission();
			}
			else
			{
				FillGlobalMission(user);
			}

			// Opening the form for a different quest prototype always starts on the full list, not
			// the user's own row.
			if (_questId != CurrentState.QuestPrototypeId)
			{
				_showMe = false;
				_questId = CurrentState.QuestPrototypeId;
			}

			if (_showMe)
			{
				GetCurrentUserRating(user);
			}
			else
			{
				GetRating(user);
			}
		}

		private void FillGlobalMission(UserReadContext user)
		{
			QuestState questState = user.Quests.GetStateByPrototype(CurrentState.QuestPrototypeId);
			if (questState == null)
			{
				return;
			}

			Quest quest = user.Quests[questState.QuestId];

			if (quest == null)
			{
				return;
			}

			QuestCompletionGlobalMission completion = questState.GlobalMissionComplition;
			if (completion == null)
			{
				return;
			}

			_userLeague = completion.UserLeague;

			// Looks up the league name by the UI league id, and shows "??" when that id has no
			// name.
			UserLeagueName.Set(quest.UiLeagueNamesById.ContainsKey(completion.UiLeague)
				? quest.UiLeagueNamesById[completion.UiLeague].Value
				: "??");

			SetUpRatings(quest.PrototypeId, completion.UserLeague);

			IsComplited.Set(false);
			IsCompletingState.Set(questState.IsCompleting);
			Timer.Set(questState.TimeToDeadLine);
		}

		private void FillOldGlobalMission()
		{
			if (!CurrentState.GlobalMissionLeagueId.HasValue || !CurrentState.GlobalMissionLeagueUiId.HasValue)
			{
				return;
			}

			_userLeague = CurrentState.GlobalMissionLeagueId.Value;
			// The UI league id is 1-based. UiId 3 reads array index 2, and any UiId above the
			// array length shows "??".
			UserLeagueName.Set(StaticData.Current.GlobalMissionRatingLeagues.Length >= CurrentState.GlobalMissionLeagueUiId.Value
					? StaticData.Current.GlobalMissionRatingLeagues[CurrentState.GlobalMissionLeagueUiId.Value - 1]
					: "??");

			SetUpRatings(CurrentState.QuestPrototypeId, CurrentState.GlobalMissionLeagueId.Value);
			IsComplited.Set(true);
			IsCompletingState.Set(false);
			Timer.Set(0.0001);
		}

		private void SetUpRatings(int prototypeId, int leagueId)
		{
			new GetUserGlobalMissionRatingCmd(prototypeId, leagueId)
				.IfOk(
					cmd =>
					{
						GetUserGlobalMissionRatingCmd gm = (GetUserGlobalMissionRatingCmd)cmd;
						if (gm != null)
						{
							// Position is zero-based, so Position 0 is shown as place 1. A
							// negative position means the user has no place and is shown as "??".
							string str = gm.Response.Dto.Position >= 0 ? (gm.Response.Dto.Position + 1).ToString(CultureInfo.InvariantCulture) : "??";
							MyRating.Set(Localizer.Instance.Localize("forms-GlobalMission-ratingPlace", string.Format("{0}{1}{2}", "[82BDF9]", str, "[-]")));
						}
					})
				.Execute();
		}

		private void GetRating(UserReadContext user)
		{
			// The button text names the view that a press will switch to, which here is the user's
			// own row.
			ActionButtonText.Set(Localizer.Instance.Localize(IsAllianceGM.Value
				? "forms-formRating_tabButton_alliances_show_my"
				: "forms-formRating_show_me"));

			RatingCommandHelper.RatingParams ratingParams = new RatingCommandHelper.RatingParams
			{
				QuestId = CurrentState.QuestPrototypeId,
				LeagueId = _userLeague,
				IsPlayer = !IsAllianceGM.Value,
				MissionType = RatingType.GlobalMission
			};

			// The received items replace the whole list. IsLoading is true only while the command
			// runs.
			RatingCommandHelper.GetRatingItems(user, ratingParams, ratings => { RatingItems.Set(ratings); })
				.IfStarting(cmd => { IsLoading.Set(true); })
				.IfFinished(cmd => { IsLoading.Set(false); })
				.Execute();
		}

		/// <summary>
		/// Replaces the list with a single row for the current user, coloured with the quest's
		/// label colour or white when the quest is not found.
		/// </summary>
		private void GetCurrentUserRating(UserReadContext user)
		{
			ActionButtonText.Set(Localizer.Instance.Localize(IsAllianceGM.Value
				? "forms-formRating_tabButton_alliances_show_all"
				: "forms-formGM_button_showAll"));

			string color = "FFFFFF";
			Quest quest = user.Quests.GetByPrototype(CurrentState.QuestPrototypeId);
			if (quest != null)
			{
				color = quest.GlobalMissionColor.LabelsColor;
			}

			List<RatingItemContext> ratings = new List<RatingItemContext>();
			new GetGlobalMissionUserTopRatingCmd(CurrentState.QuestPrototypeId, _userLeague)
				.IfStarting(
					cmd =>
					{
						IsLoading.Set(true);
					})
				.IfOk(
					cmd =>
					{
						GetGlobalMissionUserTopRatingCmd gm = (GetGlobalMissionUserTopRatingCmd)cmd;
						RatingItemContext item = new RatingItemContext();

						// The first item of the returned top is taken as the user's row, and its
						// place is the zero-based StartPosition plus 1.
						item.SetWithGMColor(gm.Dto.Top.Items[0], gm.Dto.Top.StartPosition + 1, !IsAllianceGM.Value, null, color);

						if (gm.Dto.Top.StartPosition >= 0 && gm.Dto.Prize != null)
						{
							// The prize list is indexed by the zero-based StartPosition, so with 3
							// prizes, StartPosition 2 gets the last prize and StartPosition 3 gets
							// none.
							item.SetPrize(gm.Dto.Top.StartPosition < AotFixes.AotCount(gm.Dto.Prize)
								? gm.Dto.Prize[gm.Dto.Top.StartPosition]
								: null);
						}

						ratings.Add(item);
						RatingItems.Set(ratings);
						// The row is marked as the current user's after it has been placed in the
						// collection.
						item.SetCurrentUserAllianse(true);
					})
				.IfFinished(
					cmd =>
					{
						IsLoading.Set(false);
					})
				.Execute();
		}

		public void OnActionButtonPressed()
		{
			using (UserReadContext user = AppModel.ReadUser())
			{
				if (_showMe)
				{
					GetRating(user);
				}
				else
				{
					GetCurrentUserRating(user);
				}
			}

			// The flag flips only after the other list has been requested, so it always names the
			// view now on screen.
			_showMe = !_showMe;
		}

	}
}
