/*
 * Drives a list of alliances ranked by territory: a paged top list that can start with the user's
 * alliance invitations, a separate view of the user's own alliance rating, and a text search whose
 * results replace the list. Pages load through LoadRatingsImpl, first from LoadRatings and then on
 * each change of LastScrollPosition while the context is enabled, with the last rating row's
 * AllianceId as the cursor. The private counters and flags track paging and search state, and they
 * are reset through ResetFlags or its two halves whenever the list is rebuilt. The three rating
 * commands raise ShowOverlay while they run.
 */
#region Import directives

using System;
using System.Collections.Generic;
using System.Linq;
using Assets.Model.Base;
using Assets.Model.Base.Common.Localization;
using Assets.Model.Base.Common.Notification;
using Assets.Model.Base.Gameplay;
using Assets.Model.Base.Gameplay.Alliances.Commands;
using Assets.Model.Base.Gameplay.Alliances.Data;
using Assets.Model.Base.Gameplay.Ratings;
using Assets.Model.Base.Gameplay.Users.Data;
using Assets.ViewModel.Base.Common.Contextes;
using Assets.ViewModel.Base.Common.Contextes.Core;
using Assets.ViewModel.Base.Controls;
using Assets.ViewModel.Base.Forms.Embassy;
using Assets.ViewModel.Base.Popups;

#endregion


namespace Assets.ViewModel.Base.Forms.Rating
{
	public class AlliancesRatingTabContext : SimpleContext
	{
		/// <summary>
		/// Holds invitation rows first, when they are loaded, followed by rating rows or by search
		/// results.
		/// </summary>
		public readonly Collection<AllaincesListItemContext> TopRatingItems = new Collection<AllaincesListItemContext>();
		public readonly Collection<AllaincesListItemContext> OwnRatingItems = new Collection<AllaincesListItemContext>();
		public readonly IntProperty LastScrollPosition = new IntProperty();
		public readonly IntProperty SelectedIndex = new IntProperty();
		public readonly StringProperty SearchText = new StringProperty();
		public readonly BoolProperty NoRatingsMessage = new BoolProperty();
		public readonly BoolProperty ShowOverlay = new BoolProperty();
		public readonly BoolProperty OwnAllianceShown = new BoolProperty();
		public readonly StringProperty ShowAllianceButonText = new StringProperty();

		public event Action OnJoinInited;

		/// <summary>
		/// Page size; a page that brings fewer rows than this is taken as the last one.
		/// </summary>
		const int RatingsCount = 50;
		/// <summary>
		/// Place given to the next rating row; it starts at 1 and becomes _receivedCount + 1 after
		/// each page.
		/// </summary>
		int _place = 1;

		/// <summary>
		/// True when invitation rows head the list, so the first rating row needs its own header.
		/// </summary>
		bool _showItemsHeader;
		bool _searchInProgress;
		string _searchString = string.Empty;
		/// <summary>
		/// Sent with each request; it is 0 for the first page and 1 once any response has arrived.
		/// </summary>
		int _moveStep;
		/// <summary>
		/// Counts every row the server returned, including rows filtered out before display.
		/// </summary>
		int _receivedCount;
		bool _searchResultsShown;

		protected override void OnEnabled()
		{
			// Each scroll position change asks for the next page, so the handler must be removed
			// when the context is disabled.
			LastScrollPosition.OnChange += LoadRatingsImpl;
		}

		protected override void OnDisabled()
		{
			LastScrollPosition.OnChange -= LoadRatingsImpl;
		}

		public void LoadRatings(bool withInvites = false)
		{
			// Loads only into an empty list; callers that rebuild the list empty it first.
			if (TopRatingItems.Count != 0)
				return;
			SetOwnAllianceRatingVisible(false);
			SearchText.Set(string.Empty);
			ResetFlags();
			// Invitations are added before the first page so they stay at the top.
			if (withInvites)
				LoadInvites();
			LoadRatingsImpl();
		}

		void LoadRatingsImpl()
		{
			// Paging stops after a short page: after pages of 50 and 37, _receivedCount is 87, and
			// 87 % 50 != 0, so nothing more is requested. An exact multiple such as 100 still
			// requests another page. Nothing loads while the own rating is shown or while a search
			// is active.
			if ((LastScrollPosition.Value > 0
			     && _receivedCount != 0
			     && _receivedCount % RatingsCount != 0)
			    || (bool)OwnAllianceShown
			    || (!string.IsNullOrEmpty(SearchText.Value) && _searchInProgress))
				return;
			// The cursor is the AllianceId of the last loaded rating row, and 0 for the first page.
			// Invitation rows are never used as the cursor.
			var lastRatingItem = TopRatingItems.LastOrDefault(a => !(bool)a.IsInvitation);
			var cursor = lastRatingItem == null
				? 0
				: lastRatingItem.AllianceId;
			long? allianceId;
			using (var user = AppModel.ReadUser())
				allianceId = user.Alliance.UserAllianceId;
			new GetRatingTopCmd(RatingType.AllianceTerritory, RatingPeriod.AllTime, cursor, 0, _moveStep, RatingsCount)
				.IfOk(cmd =>
					{
						var ratingTopCmd = (GetRatingTopCmd)cmd;
						var items = ratingTopCmd.Response.Dto.TopItems;
						int lastCount = TopRatingItems.Count;
						if (items != null)
						{
							_receivedCount += items.Count;
							// Rows with negative points or without an entry in
							// AppModel.AllianceNotes are dropped, and the index used for places
							// counts only the kept rows.
							TopRatingItems.AddRange(items.Where(x => x.Points >= 0 && AppModel.AllianceNotes.Contains(x.EntityId)).Select((i, index) =>
							{
								var sameItem = items.FirstOrDefault(r => r.EntityId == i.EntityId);
								long? ownAllianceTerritory = sameItem == null ? 0 : sameItem.Points;
								var currentUserAlliace = new AllaincesListItemContext();
								// Places continue from _place, which is one past the rows
								// received from the server on the previous pages.
								currentUserAlliace.Set(i, _place + index, false, ownAllianceTerritory);
								currentUserAlliace.IsCurrentUserAllianse(currentUserAlliace.AllianceId.Equals(allianceId));
								currentUserAlliace.AllianceNote.OnJoinCmdInited += () =>
								{
									if (OnJoinInited != null)
										OnJoinInited();
									DisableListItemButtons();
								};
								return currentUserAlliace;
							}));
							// Based on received rows, not kept rows: two pages of 50 give 101 even
							// if some rows were dropped.
							_place = _receivedCount + 1;
							if (_showItemsHeader && TopRatingItems.Count(a => !(bool)a.IsInvitation) != 0)
								TopRatingItems.First(a => !(bool)a.IsInvitation).SetHeader(Localizer.Instance.Localize("controls-embassy-alliancesListTab"));
						}
						_moveStep = 1;
						NoRatingsMessage.Set(TopRatingItems.Count == 0);
						// When a page adds rows to a non-empty list, the selection moves to two
						// before the old end; with 50 rows already shown, index 48 is selected.
						if (lastCount != 0
						    && TopRatingItems.Count != lastCount)
							SelectedIndex.Set(lastCount - 2);
					})
				.IfStarting(cmd => ShowOverlay.Set(true))
				.IfFinished(cmd => ShowOverlay.Set(false))
				.IfError(cmd => ShowOverlay.Set(false))
				.Execute();
		}

		public void ShowTopRatings()
		{
			SetOwnAllianceRatingVisible(false);
			LoadRatings();
		}

		public void ShowMyAllianceRating()
		{
			long? allianceId;
			using (var user = AppModel.ReadUser())
				allianceId = user.Alliance.UserAllianceId;

			// A user without an alliance gets a notification instead of a request.
			if (allianceId == null)
			{
				AppModel.Notifications.Push("Alliance_UserIsNotIncludedInAnyOfTheClans",
				                            NotificationGroupId.Alliance,
				                            NotificationTransitionType.ClanFormRecommendationsTab);
				return;
			}

			if ((bool)OwnAllianceShown)
				return;

			SetOwnAllianceRatingVisible(true);
			// The own rating is fetched once per context and reused on later toggles.
			if (OwnRatingItems.Count != 0)
				return;

			new FindAllianceRatingCmd(allianceId.Value, 1)
				.IfOk(cmd =>
					{
						var findAlliancesRatingCmd = (FindAllianceRatingCmd)cmd;
						var ratingTopPureTerritory = findAlliancesRatingCmd.Response.Dto.Tops.ContainsKey((int)RatingType.AllianceTerritory)
							? findAlliancesRatingCmd.Response.Dto.Tops[(int)RatingType.AllianceTerritory]
							: null;
						var rating = findAlliancesRatingCmd.Response.Dto.Tops.ContainsKey((int)RatingType.AllianceTerritory)
							? findAlliancesRatingCmd.Response.Dto.Tops[(int)RatingType.AllianceTerritory]
							: null;
						if (rating != null)
						{
							// Every row of this response is marked as the user's alliance and
							// locks the top list's join buttons when a join starts.
							OwnRatingItems.Set(rating.Items, ratingItem =>
								{
									long? ownAllianceTerritory = null;
									if (ratingTopPureTerritory != null)
									{
										var rt = ratingTopPureTerritory.Items.FirstOrDefault(r => r.EntityId == ratingItem.EntityId);
										ownAllianceTerritory = rt == null ? 0 : rt.Points;
									}
									var ownRatingItem = new AllaincesListItemContext();
									ownRatingItem.Set(ratingItem, rating.StartPosition + 1, false, ownAllianceTerritory);
									ownRatingItem.IsCurrentUserAllianse(true);
									ownRatingItem.AllianceNote.OnJoinCmdInited += () =>
									                                              {
										                                              if (OnJoinInited != null)
											                                              OnJoinInited();
										                                              DisableListItemButtons();
									                                              };
									return ownRatingItem;
								});
						}
					})
				.IfStarting(cmd => ShowOverlay.Set(true))
				.IfFinished(cmd => ShowOverlay.Set(false))
				.Execute();
		}

		/// <summary>
		/// Toggles between the own rating and the top list; SetOwnAllianceRatingVisible keeps the
		/// button text in step.
		/// </summary>
		public void OnShowButtonClick()
		{
			if ((bool)OwnAllianceShown)
				ShowTopRatings();
			else
				ShowMyAllianceRating();
		}

		void LoadInvites()
		{
			using (var user = AppModel.ReadUserOrUseCurrent())
			{
				var invitations = new List<AllaincesListItemContext>();
				// The loop index is handed to each row together with the invitation, and the
				// removal handler gets the invitation back.
				for (var i = 0; i < user.Alliance.UserAllainceInvitations.AotCount(); i++)
				{
					var ua = user.Alliance.UserAllainceInvitations.ElementAt(i);
					var invitation = new AllaincesListItemContext();
					invitation.SetIvitation(user, ua, i, false);
					invitation.OnRemoveInvitationClick += RemoveInvitation;
					invitations.Add(invitation);
				}
				TopRatingItems.AddRange(invitations);
				// TopRatingItems is empty when this runs, so the header flag is true only if there
				// is at least one invitation.
				_showItemsHeader = TopRatingItems.Count != 0;
				if (_showItemsHeader)
					TopRatingItems.First().SetHeader(Localizer.Instance.Localize("forms-embassyForm-invitationsGroupHeader"));
			}
		}

		void RemoveInvitation(int id, UserAllianceInvitation invitation)
		{
			new DeclineAllianceInvitationCmd(invitation)
			     .IfOk(cmd =>
				           {
					           // After a decline the list is rebuilt from the user's current
					           // invitations and the first rating page; it is emptied first so the
					           // early return in LoadRatings lets the reload through.
					           TopRatingItems.Set(null);
					           LoadRatings(true);
				           })
			     .Execute();
		}

		void ExecuteSearchForAlliances()
		{
			// Asks for up to RatingsCount matches of the stored search text.
			new FindAlliancesRatingCmd(_searchString, RatingsCount)
			     .IfOk(cmd =>
				           {
					           var findAlliancesRatingCmd = (FindAlliancesRatingCmd)cmd;
					           var ratingTopPureTerritory = findAlliancesRatingCmd.Response.Dto.Tops.ContainsKey((int)RatingType.AllianceTerritory)
						           ? findAlliancesRatingCmd.Response.Dto.Tops[(int)RatingType.AllianceTerritory]
						           : null;
					           var top = findAlliancesRatingCmd.Response.Dto.Tops.ContainsKey((int)RatingType.AllianceTerritory)
						           ? findAlliancesRatingCmd.Response.Dto.Tops[(int)RatingType.AllianceTerritory]
						           : null;
					           // An empty search keeps the current list and forgets the searched
					           // text, so the same text can be searched again; search results
					           // still listed stay marked as shown.
					           if (top == null || top.Items.Count == 0)
					           {
						           AppViewModel.Dialogs.OpenMessageBox(Localizer.SafeLocalize("forms-formConsulate_allianceList_emptySearchResult"), DialogResult.Ok, true);
						           ResetSearchFlags();
						           _searchInProgress = _searchResultsShown;
						           return;
					           }
					           // A non-empty result replaces the list and paging state; the search
					           // flags stay set, which blocks scroll paging while results are
					           // shown.
					           ResetCommonFlags();
					           SetOwnAllianceRatingVisible(false);
					           TopRatingItems.Set(null);
					           var items = top.Items;
					           _searchInProgress = true;
					           _searchResultsShown = true;
					           TopRatingItems.AddRange(items.Select((i, index) =>
						           {
							           long? ownAllianceTerritory = null;
							           if (ratingTopPureTerritory != null)
							           {
								           var ownAllianceTerritoryItem = ratingTopPureTerritory.Items.Find(r => r.EntityId == i.EntityId);
								           ownAllianceTerritory = ownAllianceTerritoryItem == null ? 0 : ownAllianceTerritoryItem.Points;
							           }
							           var item = new AllaincesListItemContext();
							           // Places come from ItemPositions at the same index as the
							           // row, plus one. Search rows get neither the
							           // current-alliance mark nor the join handler.
							           item.Set(i, top.ItemPositions[index] + 1, false, ownAllianceTerritory);
							           return item;
						           }));
				           })
			     .IfStarting(cmd => ShowOverlay.Set(true))
			     .IfFinished(cmd => ShowOverlay.Set(false))
			     .Execute();
		}

		void FindAlliance()
		{
			SetOwnAllianceRatingVisible(false);
			if (string.IsNullOrEmpty(SearchText.Value))
			{
				// Clearing the text only matters after a search; the list is then emptied and the
				// top list reloaded from the first page.
				if (!_searchInProgress)
					return;
				TopRatingItems.Set(null);
				ResetFlags();
				// A non-zero position is set back to 0, and that change event loads the page
				// itself; at 0 no change would fire, so the load is called directly.
				if (LastScrollPosition.Value != 0)
					LastScrollPosition.Set(0);
				else
					LoadRatingsImpl();
				return;
			}
			// Repeating the same text does not send a new request.
			if (SearchText.Value == _searchString)
				return;
			ResetSearchFlags();
			_searchString = SearchText.Value;
			// Set before the request starts, so scroll events cannot load rating pages into the
			// list meanwhile.
			_searchInProgress = true;
			ExecuteSearchForAlliances();
		}

		public void OnAllianceSearch()
		{
			FindAlliance();
		}

		void DisableListItemButtons()
		{
			// Only rows in TopRatingItems are locked, including when the join started from an own
			// rating row.
			for (int i = 0; i < TopRatingItems.Count; i++)
				TopRatingItems[i].LockActionButton(AllianceNoteContext.ButtonType.JoinAcademy);
		}

		void ResetFlags()
		{
			ResetCommonFlags();
			ResetSearchFlags();
		}

		void ResetCommonFlags()
		{
			_receivedCount = 0;
			SelectedIndex.Set(0);
			_place = 1;
			_moveStep = 0;
			_searchResultsShown = false;
		}

		void ResetSearchFlags()
		{
			_searchInProgress = false;
			_searchString = string.Empty;
		}

		void SetOwnAllianceRatingVisible(bool isOwn)
		{
			OwnAllianceShown.Set(isOwn);
			// The button text names the view the next click switches to.
			ShowAllianceButonText.Set(isOwn ? Localizer.Instance.Localize("forms-formRating_tabButton_alliances_show_all") : Localizer.Instance.Localize("forms-formRating_tabButton_alliances_show_my"));
		}
	}
}
