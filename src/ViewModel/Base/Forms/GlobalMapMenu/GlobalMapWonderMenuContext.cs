/*
 * Wonder version of the tower popup. Besides the base missile data, it shows the wonder's
 * location, tournament timer, owning alliance and what the current user may do. It refreshes again
 * when the user's locations change or when the note with this popup's id changes. Each refresh
 * reloads the note only when it changed, then recomputes the owner and then the permissions, both
 * from the cached _locationNote.
 */
using Assets.Model.Base;
using Assets.Model.Base.Gameplay;
using Assets.Model.Base.Gameplay.Alliances.Notes;
using Assets.Model.Base.Gameplay.Locations;
using Assets.Model.Base.Gameplay.Locations.Notes;
using Assets.Model.Base.Gameplay.Locations.Wonder;
using Assets.Model.Base.Gameplay.Static;
using Assets.Model.Base.Gameplay.Troops;
using Assets.Model.Base.Gameplay.Units;
using Assets.ViewModel.Base.Common.Contextes.Core;
using Assets.ViewModel.Base.Controls.MainScene.Map;
using Assets.ViewModel.Base.Forms.Wonder;
using Assets.Views.Base.Forms;
using System;
using Assets.Model.Base.Common.Localization;
using UnityEngine;

namespace Assets.ViewModel.Base.Forms.GlobalMapMenu
{
	public class GlobalMapWonderMenuContext : GlobalMapTowersMenuContext
	{
		/// <summary>
		/// Passed to the view as an int: 0 for View, 1 for Attack, 2 for Owner.
		/// </summary>
		private enum Permissions
		{
			View,
			Attack,
			Owner
		}

		public readonly GlobalMapWonderLocationContext Location = new GlobalMapWonderLocationContext();
		public readonly WonderTournamentTimerContext WonderTimer = new WonderTournamentTimerContext();
		public readonly IntProperty CurrentUserPermissions = new IntProperty(0);

		private AllianceNote _allianceNoteTowerOwner;
		private LocationNote _locationNote;
		private bool _siegeIsActive;

		public GlobalMapWonderMenuContext()
		{
		}

		protected override void Subscribe(UserReadContext user)
		{
			Subscriber.Enable(user.Locations.LocationsChanged);
			Subscriber.Enable<long>(AppModel.LocationNotes.NoteChanged, l => (l == (Note.Id))); 
		}

		protected override void Refresh(UserReadContext user)
		{
			base.Refresh(user);
			// Loaded lazily so that CheckOwner and SetupPermissions have a note even on a refresh
			// without a note change.
			if(_locationNote == null)
				_locationNote = AppModel.LocationNotes.GetWonderById(Note.Id);
			if (NoteChanged)
			{
				_locationNote = AppModel.LocationNotes.GetWonderById(Note.Id);
				Location.Set(_locationNote);
				WonderTimer.Set(_locationNote);
			}
			CheckOwner();
			SetupPermissions(user);
		}

		private void CheckOwner()
		{
			_allianceNoteTowerOwner = _locationNote.OccupantAllianceId != null
				? AppModel.AllianceNotes[(long)_locationNote.OccupantAllianceId]
				: null;
			KingData.Set(_allianceNoteTowerOwner);

			// HasOwner is 1 only when the occupying alliance is found and has a non-empty name;
			// otherwise the localized default owner name is shown.
			if (_allianceNoteTowerOwner != null)
			{
				HasOwner.Set(String.IsNullOrEmpty(_allianceNoteTowerOwner.Name) ? 0 : 1);
				OwnerName.Set(HasOwner.Value > 0 ? _allianceNoteTowerOwner.Name : Localizer.Instance.Localize("forms-formLegend_morgana"));
			}
			else
			{
				HasOwner.Set(0);
				OwnerName.Set(Localizer.Instance.Localize("forms-formLegend_morgana"));
			}
		}

		private void SetupPermissions(UserReadContext user)
		{
			_siegeIsActive = _locationNote.WonderInfo.SiegeState == WonderState.Siege;
			// A user with no alliance, or any user outside an active siege, can only view.
			if (!user.Alliance.HasAlliance || !_siegeIsActive)
			{
				CurrentUserPermissions.Set((int)Permissions.View);
				return;
			}
			// During a siege, members of the occupying alliance get Owner and everyone else gets
			// Attack.
			CurrentUserPermissions.Set(_locationNote.OccupantAllianceId == user.Alliance.UserAllianceId ? (int) Permissions.Owner : (int)Permissions.Attack);
		}

		public override void OpenTower()
		{
			AppViewModel.Forms.Open(FormType.WonderInfoForm, new WonderInfoContext.State { TabToOpen = WonderInfoContext.Tab.Info, WonderId = _locationNote.Id });
		}
	}
}
