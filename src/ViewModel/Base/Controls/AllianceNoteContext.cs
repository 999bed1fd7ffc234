/*
 * Fills view properties for one alliance entry from AppModel.AllianceNotes and the reading user,
 * and handles a join request or an immediate academy join. Set must run first: it stores the
 * alliance id, Note and the minimum-level check, and clears the pending-join flag. OnSendRequest
 * and OnEnterImmediately then rely on those values. _waitJoinCommand blocks repeated immediate
 * joins while one is in progress.
 */
using Assets.Model.Base.Common.Localization;
using Assets.Model.Base.Gameplay;
using Assets.Model.Base.Gameplay.Alliances.Commands;
using Assets.Model.Base.Gameplay.Alliances.Data;
using Assets.Model.Base.Gameplay.Alliances.Notes;
using Assets.Model.Base.Gameplay.Static;
using Assets.Model.Base.Network.GameServer;
using Assets.ViewModel.Base.Common.Contextes;
using Assets.ViewModel.Base.Common.Contextes.Core;
using Assets.ViewModel.Base.Forms.Embassy.Emblem;
using Assets.ViewModel.Base.Forms.Wonder;
using Assets.ViewModel.Base.Popups;
using System;
using System.Linq;
using Assets.Model.Base;

namespace Assets.ViewModel.Base.Controls
{
	public class AllianceNoteContext : SimpleContext
	{
		public long AllianceId
		{
			get
			{
				return this._allianceId;
			}
		}

		public AllianceNote Note
		{
			get;
			private set;
		}

		/// <summary>
		/// Raised just before the immediate join command is created.
		/// </summary>
		public event Action OnJoinCmdInited;

		public AllianceNoteContext()
		{
		}

		public readonly StringProperty AllianceName = new StringProperty();

		public readonly StringProperty Logo = new StringProperty();

		public readonly BoolProperty ShowSendRequestButton = new BoolProperty();

		public readonly BoolProperty SendRequestButtonLocked = new BoolProperty();

		public readonly BoolProperty ShowJoinAllianceButton = new BoolProperty();

		public readonly BoolProperty JoinAllianceButtonLocked = new BoolProperty();

		public readonly BoolProperty ShowSuccessfulRequest = new BoolProperty();

		public readonly AllianceEmblemContext Emblem = new AllianceEmblemContext();

		public readonly WonderKingContext KingData = new WonderKingContext();

		/// <summary>
		/// Stays -1 until Set supplies an id.
		/// </summary>
		private long _allianceId = -1L;

		private bool _waitJoinCommand;

		private bool _userLevelIsEnough;

		public void Set(UserReadContext user, long allianceId, bool hideButtons)
		{
			this._allianceId = allianceId;
			this._waitJoinCommand = false;
			// When no note exists for the id, Set returns here after resetting the id and wait
			// flag, and the displayed properties keep their earlier values.
			this.Note = AppModel.AllianceNotes[allianceId];
			if (this.Note == null)
			{
				return;
			}
			this.AllianceName.Set(this.Note.Name);
			this.KingData.Set(this.Note);
			this.Logo.Set(this.Note.Logo);
			// Checked against the global minimum member level; only OnEnterImmediately uses it.
			this._userLevelIsEnough = (user.Experience.Level >= StaticData.Current.AllianceData.MinimumMemberLevel);
			this.Emblem.Set(this.Note);
			// True when any of the user's pending alliance requests targets this alliance.
			bool requestSent = user.Alliance.UserAllainceRequests.Any((UserAllianceRequest u) => u.AllianceId == allianceId);
			// Uses the alliance's own RequiredMemberLevel when set, else the global minimum. With
			// required level 10 and user level 8, the send-request button is locked.
			int? requiredLevel = (this.Note.RequiredMemberLevel != null) ? this.Note.RequiredMemberLevel : new int?(StaticData.Current.AllianceData.MinimumMemberLevel);
			bool levelIsEnoughForRequest = requiredLevel != null && user.Experience.Level >= requiredLevel.Value;
			this.ShowSuccessfulRequest.Set(requestSent);
			this.SendRequestButtonLocked.Set(!levelIsEnoughForRequest);
		}

		public void LockJoinAllianceButton()
		{
			this.JoinAllianceButtonLocked.Set(true);
		}

		public void LockSendRequestButton()
		{
			this.SendRequestButtonLocked.Set(true);
		}

		public void OnNoteAddClick()
		{
		}

		public void OnSendRequest()
		{
			// The buttons switch to the "request sent" state only when the command succeeds.
			new AddAllianceRequestCmd(this._allianceId).IfOk(delegate(IGameCmd cmd)
			{
				this.ShowSendRequestButton.Set(false);
				this.ShowSuccessfulRequest.Set(true);
			}).Execute();
		}

		/// <summary>
		/// Ignored while a join is pending. A user below the global minimum level gets a message
		/// instead. The flag is set when the command starts and cleared only on error, so after a
		/// successful join it stays set until the next Set.
		/// </summary>
		public void OnEnterImmediately()
		{
			if (this._waitJoinCommand)
			{
				return;
			}
			if (!this._userLevelIsEnough)
			{
				AppViewModel.Dialogs.OpenMessageBox(Localizer.Instance.Localize("Alliance_IncorrectLevelToJoinAcademy"), DialogResult.Ok, true, null, null, true);
				return;
			}
			if (this.OnJoinCmdInited != null)
			{
				this.OnJoinCmdInited();
			}
			new AllianceJoinAcademyCmd(this.Note).IfStarting(delegate(IGameCmd cmd)
			{
				this._waitJoinCommand = true;
			}).IfError(delegate(IGameCmd cmd)
			{
				this._waitJoinCommand = false;
			}).Execute();
		}

		public enum ButtonType
		{
			JoinAcademy,
			SendRequest
		}
	}
}
