/*
 * A tab view-model that shows a global mission's leaderboard with up to nine league tabs, or a
 * list without league tabs when Set is called with isAllyRating. Set copies the league names, the
 * user's league and a placeholder place into bound properties, asks the server for the real place,
 * and then loads the selected tab. While the context is enabled, each TabIndex change reloads the
 * list through ReloadLeague. OnActionButtonPressed toggles between the full list and the user's
 * own row, and uses the one-shot _noNeedToReload flag so that the tab switch it makes does not
 * trigger a full reload. For an alliance mission shown as members, alliance members missing from
 * the result are appended with zero points.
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
using Assets.ViewModel.Base.Common.Contextes;
using Assets.ViewModel.Base.Common.Contextes.Core;
using Assets.ViewModel.Base.Forms.Rating;
using Assets.Views.Base.Common.Misc;


namespace Assets.ViewModel.Base.Forms.GlobalMission
{
	public class GlobalMissionRatingTabContext : SimpleContext
	{
		private int _currentGlobalMissionPrototypeId;
		private bool _isAllyRating;
		private bool _showMe;
		private bool _noNeedToReload;
		/// <summary>
		/// Built on the first call to Set. It maps tab index 0..8 to LeagueName1..9, and
		/// SetLeaguesName fills it in the dictionary's enumeration order.
		/// </summary>
		private List<StringProperty> _leaguesProps;
		/// <summary>
		/// Used only as the colour of alliance members added by FillRestAllianceMembers.
		/// </summary>
		private string _color = "FFFFFF";

		public readonly Collection<RatingItemContext> RatingItems = new Collection<RatingItemContext>();
		public readonly IntProperty TabIndex = new IntProperty(0);
		public readonly IntProperty LeagueId = new IntProperty(0);
		public readonly IntProperty LeaguesCount = new IntProperty(0);
		public readonly BoolProperty IsLeaguesVisible = new BoolProperty();
		public readonly BoolProperty IsLoading = new BoolProperty(false);
		public readonly StringProperty UserLeagueName = new StringProperty();
		public readonly StringProperty UserPlace = new StringProperty();
		public readonly StringProperty MyRating = new StringProperty();
		public readonly StringProperty LeagueName1 = new StringProperty();
		public readonly StringProperty LeagueName2 = new StringProperty();
		public readonly StringProperty LeagueName3 = new StringProperty();
		public readonly StringProperty LeagueName4 = new StringProperty();
		public readonly StringProperty LeagueName5 = new StringProperty();
		public readonly StringProperty LeagueName6 = new StringProperty();
		public readonly StringProperty LeagueName7 = new StringProperty();
		public readonly StringProperty LeagueName8 = new StringProperty();
		public readonly StringProperty LeagueName9 = new StringProperty();
		public readonly StringProperty ActionButtonText = new StringProperty();
		public readonly BoolProperty IsActionButtonActive = new BoolProperty();
		public readonly BoolProperty ActionButtonVisibility = new BoolProperty();

		public GlobalMissionRatingTabContext()
		{
		}

		/// <summary>
		/// Does nothing when quest or state is null. Pass needToResetTabIndex false to keep the
		/// currently selected tab.
		/// </summary>
		public void Set(Quest quest, QuestState state, bool isAllyRating, bool needToResetTabIndex = true)
		{
			if (quest == null || state == null)
			{
				return;
			}

			if (_leaguesProps == null)
			{
				_leaguesProps = new List<StringProperty>()
				{
					LeagueName1,
					LeagueName2,
					LeagueName3,
					LeagueName4,
					LeagueName5,
					LeagueName6,
					LeagueName7,
					LeagueName8,
					LeagueName9
				};
			}

			LeaguesCount.Set(quest.GlobalMissionLeaguesCount);
			SetLeaguesName(quest.UiLeagueNamesById);
			// _isAllyRating comes from the quest itself, while the isAllyRating argument only
			// hides the leagues and the button. GetRating combines the two.
			_isAllyRating = quest.IsAllianceGlobalMission;
			IsLeaguesVisible.Set(!isAllyRating);
			ActionButtonVisibility.Set(!isAllyRating);

			_currentGlobalMissionPrototypeId = quest.PrototypeId;
			QuestCompletionGlobalMission completion = state.GlobalMissionComplition;
			if (completion != null)
			{
				LeagueId.Set(completion.UserLeague);

				if (needToResetTabIndex)
				{
					// Tabs are zero-based and leagues one-based. League 3 selects tab 2, clamped
					// into the range of LeaguesCount tabs.
					TabIndex.Set(NGUIMath.ClampIndex(LeagueId.Value - 1, (int)LeaguesCount));
				}

				// The same key is reused in the command callback, so the placeholder and the real
				// place use the same text.
				string locKey = quest.IsAllianceGlobalMission
					? "forms-GlobalMission_clanRatingPlace"
					: "forms-GlobalMission-ratingPlace";

				MyRating.Set(Localizer.Instance.Localize(locKey, string.Format("{0}{1}[-]", "[82BDF9]", "??")));
				new GetUserGlobalMissionRatingCmd(quest.PrototypeId, completion.UserLeague)
					.IfOk(
						cmd =>
						{
							GetUserGlobalMissionRatingCmd gm = (GetUserGlobalMissionRatingCmd)cmd;
							if (gm != null)
							{
								// Position is zero-based, so 0 is shown as place 1. A negative
								// position is shown as "??".
								string str = gm.Response.Dto.Position >= 0 
									? (gm.Response.Dto.Position + 1).ToString(CultureInfo.InvariantCulture) 
									: "??";
								MyRating.Set(Localizer.Instance.Localize(locKey, string.Format("{0}{1}[-]", "[82BDF9]", str)));
							}
						})
					.Execute();

				LocalizedText userLeagueName;
				if (quest.UiLeagueNamesById.TryGetValue(completion.UiLeague, out userLeagueName))
				{
					UserLeagueName.Set(string.Format("{0} {1}", Localization.Get("forms-formGM_label_your_league"), string.Format("{0}{1}[-]", "[82BDF9]", userLeagueName.Value)));
				}
				else
				{
					UserLeagueName.Set(string.Empty);
				}
			}

			// Loads the list for whichever tab is now selected, whether or not a completion was
			// found.
			ReloadLeague();
		}

		protected override void OnEnabled()
		{
			// Tab changes reload the list only while the context is enabled.
			TabIndex.OnChange += ReloadLeague;
		}

		protected override void OnDisabled()
		{
			TabIndex.OnChange -= ReloadLeague;
		}

		private void ReloadLeague()
		{
			// A one-shot skip set by OnActionButtonPressed. It is cleared by the first reload it
			// blocks.
			if (_noNeedToReload)
			{
				_noNeedToReload = false;
				return;
			}
			int league = GetLeagueToLoad();
			// The show-me button is enabled only on the user's own league tab.
			IsActionButtonActive.Set(league == LeagueId.Value);
			ActionButtonText.Set(Localizer.Instance.Localize(_isAllyRating ? "forms-formRating_tabButton_alliances_show_my" : "forms-formRating_show_me"));
			_showMe = false;
			GetRating(league);
		}

		private void GetRating(int leagueId)
		{
			RatingType ratingType = IsLeaguesVisible.Value
				? RatingType.GlobalMission
				: RatingType.GlobalMissionAlliance;

			// If leagues are visible the type is GlobalMission, and it counts as player entries
			// only for a non-alliance quest. If leagues are hidden the type is
			// GlobalMissionAlliance, and it always counts as player entries.
			bool isPlayer = ratingType == RatingType.GlobalMissionAlliance || !_isAllyRating;
			var ratingParams = new RatingCommandHelper.RatingParams
			{
				QuestId = _currentGlobalMissionPrototypeId,
				LeagueId = leagueId,
				IsPlayer = isPlayer,
				MissionType = ratingType
			};

			using (UserReadContext user = AppModel.ReadUser())
			{
				RatingCommandHelper.GetRatingItems(user, ratingParams, ratings =>
				{
					// For an alliance quest listed by players, the rows are padded with the user's
					// alliance members before being shown.
					if (_isAllyRating && isPlayer)
					{
						FillRestAllianceMembers(ratings);
					}

					RatingItems.Set(ratings);
				})
				.IfStarting(c =>
				{
					IsLoading.Set(true);
				})
				.IfFinished(c =>
				{
					IsLoading.Set(false);
				})
				.Execute();
			}
		}

		private void GetCurrentUserRating(int leagueId)
		{
			string color = "FFFFFF";
			using (UserReadContext user = AppModel.ReadUser())
			{
				Quest quest = user.Quests.GetByPrototype(_currentGlobalMissionPrototypeId);
				if (quest != null)
				{
					color = quest.GlobalMissionColor.LabelsColor;
				}
			}
			RatingType ratingType = IsLeaguesVisible.Value
				? RatingType.GlobalMission
				: RatingType.GlobalMissionAlliance;

			bool isPlayer = ratingType == RatingType.GlobalMissionAlliance || !_isAllyRating;
			List<RatingItemContext> ratings = new List<RatingItemContext>();
			new GetGlobalMissionUserTopRatingCmd(_currentGlobalMissionPrototypeId, leagueId)
				.IfStarting(cmd =>
				{
					IsLoading.Set(true);
				})
				.IfOk(cmd =>
				{
					GetGlobalMissionUserTopRatingCmd gm = (GetGlobalMissionUserTopRatingCmd)cmd;
					RatingItemContext item = new RatingItemContext();

					// The first returned item is the user's row, and its place is the zero-based
					// StartPosition plus 1.
					item.SetWithGMColor(gm.Dto.Top.Items[0], gm.Dto.Top.StartPosition + 1, isPlayer, null, color);

					// No prize is attached in the alliance-quest member list. Elsewhere the
					// zero-based StartPosition indexes the prize list, and out of range gives no
					// prize.
					if (!_isAllyRating || !isPlayer)
					{
						if (gm.Dto.Top.StartPosition >= 0 && gm.Dto.Prize != null)
						{
							item.SetPrize(gm.Dto.Top.StartPosition < AotFixes.AotCount(gm.Dto.Prize)
								? gm.Dto.Prize[gm.Dto.Top.StartPosition]
								: null);
						}
					}

					ratings.Add(item);
					RatingItems.Set(ratings);
					item.SetCurrentUserAllianse(true);
				})
				.IfFinished(cmd =>
				{
					IsLoading.Set(false);
				})
				.Execute();
		}

		private void SetLeaguesName(Dictionary<int, LocalizedText> names)
		{
			int i = 0;
			foreach (LocalizedText name in names.Values)
			{
				// Each LocalizedText is converted to string through its cast operator.
				_leaguesProps[i++].Set((string)name);
			}
		}

		private int GetLeagueToLoad()
		{
			// Tab 0 maps to league 1.
			return TabIndex.Value + 1;
		}

		/// <summary>
		/// Appends each alliance member whose UserId is not already in the list, with 0 points and
		/// the next place: with 5 rows, the first added member gets place 6. Returns with no
		/// changes when the user has no alliance.
		/// </summary>
		private void FillRestAllianceMembers(List<RatingItemContext> curRating)
		{
			using (UserReadContext user = AppModel.ReadUser())
			{
				if (!user.Alliance.HasAlliance)
				{
					return;
				}
				// Members are compared against every row, so a member already in the rating is
				// never added twice.
				List<AllianceMember> allMembers = new List<AllianceMember>(user.Alliance.Membership.Members);

				for (int j = 0; j < allMembers.Count; j++)
				{
					bool isInCurrentRating = false;
					for (int i = 0; i < curRating.Count; i++)
					{
						if (curRating[i].UserNote.UserId == allMembers[j].UserId)
						{
							isInCurrentRating = true;
							break;
						}
					}
					if (isInCurrentRating)
					{
						continue;
					}
					RatingItemContext item = new RatingItemContext();
					RatingItem ratingItem = new RatingItem
					{
						EntityId = allMembers[j].UserId,
						Points = 0
					};
					item.SetWithGMColor(ratingItem, curRating.Count + 1, true, null, _color);
					curRating.Add(item);
				}
			}
		}

		public void OnActionButtonPressed()
		{
			if (_showMe)
			{
				ReloadLeague();
			}
			else
			{
				// Moves to the user's league tab first. The flag makes the reload triggered by
				// OnChange skip, so it cannot replace the single row requested below. When the tab
				// already matches, nothing is switched and the flag stays clear.
				if (TabIndex.Value + 1 != LeagueId.Value)
				{
					_noNeedToReload = true;
					TabIndex.Set(LeagueId.Value - 1);
				}

				ActionButtonText.Set(Localizer.Instance.Localize(_isAllyRating ? "forms-formRating_tabButton_alliances_show_all" : "forms-formGM_button_showAll"));
				// After the tab switch, GetLeagueToLoad returns the user's own league.
				GetCurrentUserRating(GetLeagueToLoad());
				_showMe = true;
			}
		}
	}
}
