/*
 * Runs the avatar selection popup. Set builds one item per avatar listed in static data and routes
 * each item's click to AvatarChanged. Refresh reads the user's current avatar and marks it
 * selected. OnSetButtonClick sends SetAvatarCmd only when the pick differs from the current
 * avatar, and otherwise just closes the popup.
 */
using System;
using System.Collections.Generic;
using Assets.Model.Base.Gameplay;
using Assets.Model.Base.Gameplay.SectorScene;
using Assets.Model.Base.Gameplay.Static;
using Assets.Model.Base.Network.GameServer;
using Assets.ViewModel.Base.Common.Contextes;
using Assets.ViewModel.Base.Common.Contextes.Core;

namespace Assets.ViewModel.Base.Forms.SelectAvatar
{
	public class SelectAvatarContext : PopupContextRefreshable<SelectAvatarContext.State>
	{
		public class State
		{
			/// <summary>
			/// This holds the picked avatar's name string, as passed to AvatarChanged.
			/// </summary>
			public string SelectedAvatarIndex = "1";
		}

		public readonly Collection<SelectAvatarItemContext> Avatars = new Collection<SelectAvatarItemContext>();

		private string _currentAvatar;

		protected override void Set()
		{
			if (CurrentState == null)
				CurrentState = new State();

			// The items are built only once, so later calls keep the existing items and their
			// click handlers.
			if (Avatars.Count == 0)
			{
				List<SelectAvatarItemContext> list = new List<SelectAvatarItemContext>();

				foreach (string avatar in StaticData.Current.AvailableUserAvatars)
				{
					SelectAvatarItemContext item = new SelectAvatarItemContext();
					item.Set(avatar, false);
					item.OnItemClick += AvatarChanged;
					list.Add(item);
				}
				Avatars.Set(list);
			}
		}

		protected override void Subscribe(UserReadContext user)
		{
			Subscriber.Enable(user.Sector.OnUserInfoChanged);
		}

		protected override void Refresh(UserReadContext user)
		{
			if (!Model.Base.AppModel.IsActive)
				throw new InvalidOperationException("Cannot init SelectAvatar without StaticData");

			_currentAvatar = user.Sector.Avatar;
			// Each refresh resets the pick to the server's avatar, which drops any unsaved choice.
			AvatarChanged(_currentAvatar);
		}

		private void AvatarChanged(string name)
		{
			CurrentState.SelectedAvatarIndex = name;

			foreach (SelectAvatarItemContext item in Avatars)
			{
				// Every item is compared by name, so only an item whose SpriteName equals the pick
				// is selected.
				item.ItemSelected.Set(name == item.SpriteName);
			}
		}

		public void OnSetButtonClick()
		{
			if (!Model.Base.AppModel.IsActive)
				return;

			if (CurrentState.SelectedAvatarIndex != _currentAvatar)
				new SetAvatarCmd(CurrentState.SelectedAvatarIndex).
					IfStarting(cmd => MarkAsDirty()).
					IfOk(cmd => ClosePopup()).
					Execute();
			else
				ClosePopup();
		}

		public void ClosePopup()
		{
			Close(false);
		}
	}
}
