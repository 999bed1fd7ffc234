using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using Assets.Model.Base.Common.Events;
using Assets.Model.Base.Gameplay.Static;
using Assets.Model.Base.Gameplay.Users;

namespace Assets.Model.Base.Gameplay.Messages.Data {
	/// <summary>
	/// Read side of the player's mail: messages, dialogs, adviser reports, global news and the
	/// report settings. Reads made or settings changed locally wait in the pending sets and values
	/// until the next request takes them.
	/// </summary>
	public abstract class MessageWrapperReadonly {
		public readonly UserEvent OnMessagesAdded = new UserEvent("Messages.OnMessagesAdded");
		public readonly UserEvent OnMessagesChanged = new UserEvent("Messages.OnMessagesChanged");
		public readonly UserEvent OnBlackListChanged = new UserEvent("Messages.OnBlackListChanged");
		public readonly UserEvent OnExtendedListChanged = new UserEvent("Messages.OnExtendedListChanged");

		protected readonly User User;
		protected readonly UserMessageData Data;

		protected readonly HashSet<long> ReadMessageIds = new HashSet<long>();
		protected readonly HashSet<long> DeletedMessageIds = new HashSet<long>();
		protected readonly HashSet<int> ReadGlobalMessagesIds = new HashSet<int>();

		private int? _battleReportOwnSectorLossesThreshold;
		private int? _battleReportReinforcementLossesThreshold;
		private int? _battleReportTowerLossesThreshold;
		private bool? _ignoreSuccessIntelligenceDefense;
		private bool? _ignoreSuccesTowerGuardDefense;

		protected MessageWrapperReadonly(User user) {
			User = user;
			Data = user.GameData.MessageData.MustBeUpdatable();
			Dialogs = new List<MessageDialog>();
		}

		public List<Message> Messages {
			get { return Data.Messages; }
		}

		public ReadOnlyCollection<long> BlackList {
			get { return Data.BlackList.AsReadOnly(); }
		}

		public List<MessageDialog> Dialogs { get; private set; }

		/// <summary>
		/// Newest first; null until the sign-in has delivered them.
		/// </summary>
		public List<GlobalMessage> GlobalMessages { get; protected set; }

		public int UnreadDialogsCount {
			get { return Dialogs.Count(d => d.UnreadCount > 0); }
		}

		#region Report settings

		/// <summary>
		/// Each setting reads as the value the player chose, until the next request carries it,
		/// and as the stored one otherwise.
		/// </summary>
		public int? BattleReportOwnSectorLossesThreshold {
			get { return _battleReportOwnSectorLossesThreshold ?? Data.BattleReportOwnSectorLossesThreshold; }
			protected set { _battleReportOwnSectorLossesThreshold = value; }
		}

		public int? BattleReportReinforcementLossesThreshold {
			get { return _battleReportReinforcementLossesThreshold ?? Data.BattleReportReinforcementLossesThreshold; }
			protected set { _battleReportReinforcementLossesThreshold = value; }
		}

		public int? BattleReportTowerLossesThreshold {
			get { return _battleReportTowerLossesThreshold ?? Data.BattleReportTowerLossesThreshold; }
			protected set { _battleReportTowerLossesThreshold = value; }
		}

		public bool? IgnoreSuccessIntelligenceDefense {
			get { return _ignoreSuccessIntelligenceDefense ?? Data.IgnoreSuccessIntelligenceDefense; }
			protected set { _ignoreSuccessIntelligenceDefense = value; }
		}

		public bool? IgnoreSuccesTowerGuardDefense {
			get { return _ignoreSuccesTowerGuardDefense ?? Data.IgnoreSuccesTowerGuardDefense; }
			protected set { _ignoreSuccesTowerGuardDefense = value; }
		}

		#endregion

		public bool IsInExtendedList(long userId) {
			return Data.ExtendedHistoryUsers.Contains(userId);
		}

		/// <summary>
		/// True while the extended-history list is below the limit the static data sets.
		/// </summary>
		public bool CanAddToExtendedList() {
			return Data.ExtendedHistoryUsers.Count < StaticData.Current.ExtendedHistoryMaxUsers;
		}

		public bool DialogHasUnreadMessages(long withUserId) {
			MessageDialog dialog = Dialogs.Find(d => d.UserId == withUserId);
			return dialog != null && dialog.UnreadCount > 0;
		}

		/// <summary>
		/// The read marks of global messages are kept only here.
		/// </summary>
		public bool IsRead(GlobalMessage message) {
			return ReadGlobalMessagesIds.Contains(message.Id);
		}

		public int GetGlobalMessagesUnreadCount() {
			return GlobalMessages == null ? 0 : GlobalMessages.Count(m => !IsRead(m));
		}

		/// <summary>
		/// The reports of every adviser named in the flags, in message order.
		/// </summary>
		public IEnumerable<Message> GetAdviserReports(AdviserTypeId advisers) {
			return Messages.Where(m => (GetAdviser(m.Body.TypeId) & advisers) != AdviserTypeId.None);
		}

		public int GetUnreadAdviserReportsCount(AdviserTypeId advisers) {
			return GetAdviserReports(advisers).Count(m => !m.Header.IsRead);
		}

		/// <summary>
		/// The adviser whose reports list shows a message of this type; None for dialogs and for
		/// messages no adviser reports.
		/// </summary>
		public static AdviserTypeId GetAdviser(MessageTypeId typeId) {
			switch (typeId) {
				case MessageTypeId.BattleResult:
				case MessageTypeId.ReinforcmentArrived:
				case MessageTypeId.TroopsSentBack:
				case MessageTypeId.MilitaryTextMessage:
					return AdviserTypeId.Military;
				case MessageTypeId.ResourcesArrived:
				case MessageTypeId.TradeTextMessage:
					return AdviserTypeId.Trade;
				case MessageTypeId.TechnologyResearched:
				case MessageTypeId.DrawingPartResearched:
				case MessageTypeId.DrawingPartArrived:
				case MessageTypeId.RaidLocationAdded:
				case MessageTypeId.ScientificTextMessage:
					return AdviserTypeId.Scientific;
				case MessageTypeId.ClanInvited:
				case MessageTypeId.ClanAccepted:
				case MessageTypeId.ClanDeclined:
				case MessageTypeId.ClanCancelled:
				case MessageTypeId.AllianceInvited:
				case MessageTypeId.AllianceRequestAccepted:
				case MessageTypeId.AllianceRequestDeclined:
				case MessageTypeId.AllianceRemoved:
				case MessageTypeId.AllianceRankChanged:
				case MessageTypeId.AllianceAchievementCompleted:
				case MessageTypeId.AllianceMemberAdded:
				case MessageTypeId.AllianceMemberRankChanged:
				case MessageTypeId.AllianceMemberDeleted:
				case MessageTypeId.DiplomaticTextMessage:
					return AdviserTypeId.Diplomatic;
				default:
					return AdviserTypeId.None;
			}
		}
	}
}
