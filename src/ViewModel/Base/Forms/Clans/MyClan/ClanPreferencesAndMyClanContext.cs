/*
 * Two view-model contexts for the player's own clan: an editable settings form and a read-only
 * clan summary. ClanPreferencesContext resolves the player's rank and builds the language list in
 * Initialize. Refresh then snapshots the alliance's current values into the _model fields, and
 * ResetFields copies those snapshots into the bound properties once per enable, so later alliance
 * updates do not overwrite edits in progress. Save and ApplyChangeName compare the edits against
 * the snapshots and send game commands. MyClanContext rebuilds its display strings and achievement
 * list on every alliance change and opens the preferences or wonder forms.
 */
namespace Assets.ViewModel.Base.Forms.Clans.MyClan
{
	using Assets.Dependencies.Utility;
	using Assets.Model.Base;
	using Assets.Model.Base.Common.Localization;
	using Assets.Model.Base.Common.Misc;
	using Assets.Model.Base.Common.Settings;
	using Assets.Model.Base.Gameplay;
	using Assets.Model.Base.Gameplay.Alliances.Commands;
	using Assets.Model.Base.Gameplay.Alliances.Data;
	using Assets.Model.Base.Gameplay.Alliances.Notes;
	using Assets.Model.Base.Gameplay.Achievements;
	using Assets.Model.Base.Gameplay.Common;
	using Assets.Model.Base.Gameplay.Static;
	using Assets.Model.Base.Gameplay.Users.Data;
	using Assets.Model.Base.Network.GameServer;
	using Assets.Plugins.Runtime.Library.Extensions;
	using Assets.ViewModel.Base.Common.Contextes;
	using Assets.ViewModel.Base.Common.Contextes.Core;
	using Assets.ViewModel.Base.Common.Navigation;
	using Assets.ViewModel.Base.Controls;
	using Assets.ViewModel.Base.Controls.DropDown;
	using Assets.ViewModel.Base.Forms.Embassy.Emblem;
	using Assets.ViewModel.Base.Forms.Embassy.EmbassyItems;
	using Assets.ViewModel.Base.Forms.Wonder;
	using Assets.ViewModel.Base.Popups;
	using Assets.ViewModel.Base.TDR.Popups;
	using System;
	using System.Collections.Generic;
	using System.Linq;
	using UnityEngine;

	public class ClanPreferencesContext : FormContext<ClanPreferencesContext.State>
	{
		/// <summary>
		/// Holds the same value that ResetFields passes as a literal limit for the inner and outer
		/// message inputs.
		/// </summary>
		private const int CharactersLimit = 400;
		/// <summary>
		/// Holds the same value that Initialize assigns to _maxRequiredLevel.
		/// </summary>
		private const int MembersLevelLimit = 125;

		/// <summary>
		/// Lower bound for the calculator popup in OpenCalculator, taken from the static alliance
		/// data's minimum member level.
		/// </summary>
		private int _minRequiredLevel;

		private int _maxRequiredLevel;

		/// <summary>
		/// OnEnabled clears this flag and ResetFields sets it. While it is true, Refresh still
		/// updates the _model snapshots but leaves the player's edits in the bound properties
		/// alone.
		/// </summary>
		private bool _propertiesInitialized;

		/// <summary>
		/// The _model fields are snapshots of the alliance taken on each Refresh. Save and
		/// ApplyChangeName treat a bound value equal to its snapshot as unchanged.
		/// </summary>
		private string _modelClanName;

		private string _modelInnerMessage;

		private string _modelOuterMessage;

		private int _modelReqLevel;
		private Language _modelClanLanguage;
		private bool _modelIsClanAcademyEnabled;

		public readonly Assets.ViewModel.Base.Forms.Clans.MyClan.ClanPreferencesContext.TextInputContext ClanName;

		public readonly Assets.ViewModel.Base.Forms.Clans.MyClan.ClanPreferencesContext.TextInputContext InnerMessage;

		public readonly Assets.ViewModel.Base.Forms.Clans.MyClan.ClanPreferencesContext.TextInputContext OuterMessage;

		public readonly Assets.ViewModel.Base.Common.Contextes.Core.BoolProperty AcademyIsOpenedToJoin;

		public readonly Assets.ViewModel.Base.Common.Contextes.Core.IntProperty MyRank;

		public readonly Assets.ViewModel.Base.Common.Contextes.Core.StringProperty RequiredLevelValue;

		public readonly Assets.ViewModel.Base.Common.Contextes.Core.StringProperty AcademySlotsUsed;

		public readonly ResourcesContext ChangeNamePrice;

		public readonly DropDownMenuContext LanguageContext;

		/// <summary>
		/// Parallel to _languageDropdownItemStates: dropdown index i stands for _languages[i]. Save
		/// relies on this to map LanguageContext.Index back to a Language, and ResetFields relies
		/// on it to preselect the clan's language.
		/// </summary>
		private List<Language> _languages;

		private List<DropDownItemContext.DropdownItemState> _languageDropdownItemStates;

		public ClanPreferencesContext()
		{
			this.ClanName = new Assets.ViewModel.Base.Forms.Clans.MyClan.ClanPreferencesContext.TextInputContext();
			this.InnerMessage = new Assets.ViewModel.Base.Forms.Clans.MyClan.ClanPreferencesContext.TextInputContext();
			this.OuterMessage = new Assets.ViewModel.Base.Forms.Clans.MyClan.ClanPreferencesContext.TextInputContext();
			this.AcademyIsOpenedToJoin = new Assets.ViewModel.Base.Common.Contextes.Core.BoolProperty();
			this.MyRank = new Assets.ViewModel.Base.Common.Contextes.Core.IntProperty();
			this.RequiredLevelValue = new Assets.ViewModel.Base.Common.Contextes.Core.StringProperty();
			this.AcademySlotsUsed = new Assets.ViewModel.Base.Common.Contextes.Core.StringProperty();
			this.ChangeNamePrice = new ResourcesContext();
			this.LanguageContext = new DropDownMenuContext();
			this._languages = new List<Language>();
			this._languageDropdownItemStates = new List<DropDownItemContext.DropdownItemState>();
		}

		/// <summary>
		/// Runs before Refresh, and sets up data that stays fixed while the form is open: the
		/// player's rank, the enabled languages with their dropdown entries, the level bounds and
		/// the rename price.
		/// </summary>
		protected override void Initialize(UserReadContext user)
		{
			this.CanGoBack.Set(true);
			if (!user.Alliance.HasAlliance)
			{
				AppViewModel.Forms.OpenPrevious();
			}
			AllianceMember allianceMember = (
				from m in user.Alliance.Membership.Members
				where m.UserId == user.Id
				select m).FirstOrDefault<AllianceMember>();
			// If the player has no membership entry, the form returns to the previous form and
			// stops, so the rank and dropdown are not built.
			if (allianceMember == null)
			{
				AppViewModel.Forms.OpenPrevious();
				return;
			}
			// Reverse lookup from the member's server rank id to the ClanMemberRank key. If no
			// pair matches, FirstOrDefault yields a default pair, and its key is the enum's
			// default value.
			ClanRankHelper.ClanMemberRank key = (
				from r in ClanRankHelper.Ranks
				where r.Value == allianceMember.RankId
				select r).FirstOrDefault<KeyValuePair<ClanRankHelper.ClanMemberRank, AllianceMemberRankId>>().Key;
			this.MyRank.Set((int)key);
			this._languages = LanguageHelper.GetEnabledLanguages().ToList<Language>();
			this._languageDropdownItemStates = (
				from language in this._languages
				select new DropDownItemContext.DropdownItemState()
				{
					// CountriesSprites is indexed by the Language's integer value, so it needs an
					// entry for each enabled language.
					SpriteName = LanguageHelper.CountriesSprites[(int)language],
					Text = LanguageHelper.ToName(language)
				}).ToList<DropDownItemContext.DropdownItemState>();
			this._minRequiredLevel = StaticData.Current.AllianceData.MinimumMemberLevel;
			this._maxRequiredLevel = 125;
			this.ChangeNamePrice.Set(StaticData.Current.ChangeAllianceNamePrice, string.Empty, null, null);
		}

		protected override void OnEnabled()
		{
			this._propertiesInitialized = false;
		}

		protected override void Subscribe(UserReadContext user)
		{
			Subscriber.Enable(user.Alliance.OnChanged);
		}

		protected override void Refresh(UserReadContext user)
		{
			if (!user.Alliance.HasAlliance)
			{
				AppViewModel.Forms.OpenPrevious();
			}
			// academyLimit stays 0 when the alliance has no academy data, so the slots label then
			// reads, for example, "…3/0".
			int academyLimit = 0;
			if (user.Alliance.Academy != null)
			{
				this._modelIsClanAcademyEnabled = user.Alliance.Academy.AcademyEnabled;
				academyLimit = StaticData.Current.AllianceData.AcademyLimit;
			}
			else
			{
				this._modelIsClanAcademyEnabled = false;
			}
			this._modelClanName = (user.Alliance.Name ?? string.Empty);
			this._modelInnerMessage = (user.Alliance.Appearance.Description ?? string.Empty);
			this._modelOuterMessage = (user.Alliance.Appearance.ExtendedDescription ?? string.Empty);
			ClanPreferencesContext clanPreferencesContext = this;
			int requiredLevel;
			// A missing or non-positive stored level falls back to MinimumMemberLevel. A stored 0
			// gives the minimum, and a stored 30 gives 30.
			if (user.Alliance.Membership.RequiredMemberLevel.HasValue)
			{
				int? requiredMemberLevel = user.Alliance.Membership.RequiredMemberLevel;
				requiredLevel = ((requiredMemberLevel.GetValueOrDefault() <= 0 ? false : requiredMemberLevel.HasValue) ? user.Alliance.Membership.RequiredMemberLevel.Value : StaticData.Current.AllianceData.MinimumMemberLevel);
			}
			else
			{
				requiredLevel = StaticData.Current.AllianceData.MinimumMemberLevel;
			}
			clanPreferencesContext._modelReqLevel = requiredLevel;
			this._modelClanLanguage = user.Alliance.Membership.Language;
			// Produces text like "<localized caption> [82BDF9]3/10[-]": the bracketed hex opens a
			// colour tag that [-] closes. The count is the number of members whose rank is
			// Trainee.
			this.AcademySlotsUsed.Set(string.Format("{0} {1}{2}/{3}[-]", new object[]
			{
				Localizer.Instance.Localize("forms-formClan-ClanSettings-AcademyPlacesEngaged"),
				"[82BDF9]",
				(from member in user.Alliance.Membership.Members
				where member.RankId == AllianceMemberRankId.Trainee
				select member).Count<AllianceMember>(),
				academyLimit
			}));
			// Only the first Refresh after enabling fills the editable properties. Later alliance
			// changes only refresh the snapshots, and the academy label is rebuilt every time.
			if (!this._propertiesInitialized)
			{
				this.ResetFields();
			}
		}

		/// <summary>
		/// Copies the snapshots into the bound inputs. The clan name is capped at 14 characters and
		/// the messages at 400, so TextInputContext.Set truncates longer stored text.
		/// </summary>
		private void ResetFields()
		{
			this.ClanName.Set(this._modelClanName, 14);
			this.InnerMessage.Set(this._modelInnerMessage, 400);
			this.OuterMessage.Set(this._modelOuterMessage, 400);
			this.AcademyIsOpenedToJoin.Set(this._modelIsClanAcademyEnabled);
			this.RequiredLevelValue.Set(this._modelReqLevel);
			// The dropdown selection is the clan language's position in _languages, found with
			// IndexOf.
			this.LanguageContext.Set(this._languageDropdownItemStates, this._languages.IndexOf(this._modelClanLanguage), true);
			this._propertiesInitialized = true;
		}

		/// <summary>
		/// Checks run in this order: rank, empty text, same name, length, then price and crystals.
		/// The first failing check pushes a notification and stops. The read context is disposed
		/// before the later checks run.
		/// </summary>
		public void ApplyChangeName()
		{
			using (UserReadContext userReadContext = AppModel.ReadUser())
			{
				AllianceMemberRankId? userRankId = userReadContext.Alliance.UserRankId;
				// Rank ids above 20, or no rank at all, are refused.
				// MyClanContext.CanChangeSettings uses the same threshold of 20 or lower.
				if (!userRankId.HasValue || (int)userRankId.Value > 20)
				{
					AppModel.Notifications.Push("forms-clanPreferences_lowRankNotification", NotificationGroupId.Alliance);
					return;
				}
			}
			if (this.ClanName.Text.Value.IsNullOrWhiteSpace())
			{
				AppModel.Notifications.Push("forms-clanPreferences_canNotBeEmptyNotification", NotificationGroupId.Alliance);
				return;
			}
			if (this._modelClanName.Equals(this.ClanName.Text.Value))
			{
				AppModel.Notifications.Push("forms-clanPreferences_sameNameNotification", NotificationGroupId.Alliance);
				return;
			}
			// Compared against the limit stored by the last TextInputContext.Set, which is 14
			// here. The localized message receives 14 as its argument.
			if (this.ClanName.Text.Value.Length > this.ClanName.CharactersLimit)
			{
				AppModel.Notifications.PushLocalizedNotification(Localizer.Instance.Localize("forms-clanPreferences_charsLimitReachedNotification", new object[]
				{
					14
				}), NotificationGroupId.Alliance);
				return;
			}
			// Stops when no rename price is configured or when CheckAndShowMissingCrystalsPopup
			// returns false.
			if (StaticData.Current.ChangeAllianceNamePrice == null || !MiniBankHelper.CheckAndShowMissingCrystalsPopup(StaticData.Current.ChangeAllianceNamePrice))
			{
				return;
			}
			// The confirmation dialog has an OK button priced with the rename gold and a Cancel
			// button.
			ButtonContext.AlertButtonData[] buttonsData = new ButtonContext.AlertButtonData[]
			{
				new ButtonContext.AlertButtonData
				{
					Type = DialogResult.Ok,
					ColorType = ButtonContext.ButtonColorType.Crystal,
					ButtonCaption = Localizer.Instance.Localize("forms-clanPreferences_applyNameChange"),
					GoldMoney = StaticData.Current.ChangeAllianceNamePrice.GoldMoney
				},
				new ButtonContext.AlertButtonData
				{
					Type = DialogResult.Cancel
				}
			};
			// Only an Ok result sends the rename. The name is read from ClanName when the dialog
			// closes, not when ApplyChangeName was called. On success a message box tells the
			// player that the name will change.
			Action<DialogResult> onResult = delegate(DialogResult result)
			{
				if (result != DialogResult.Ok)
				{
					return;
				}
				ChangeAllianceNameCmd changeAllianceNameCmd = new ChangeAllianceNameCmd(this.ClanName.Text.Value);
				changeAllianceNameCmd.IfOk(delegate(IGameCmd cmd)
				{
					AppViewModel.Dialogs.OpenMessageBox(Localizer.Instance.Localize("alerts-allianceNameWillBeChanged"), DialogResult.Ok, true, (Action<DialogResult>)null, (string)null, true);
				}).Execute();
			}; AppViewModel.Dialogs.OpenMessageBox(Localizer.Instance.Localize("forms-formClan-ClanSettings_confirmNameChange"), buttonsData, onResult, null, null, true, true, null, 0, 0, string.Empty, null, null);
		}

		/// <summary>
		/// A disabled academy is refused while any Trainee-rank members remain. The edit context is
		/// disposed before the command is built.
		/// </summary>
		public void Save()
		{
			using (UserEditContext userEditContext = AppModel.EditUser())
			{
				if (!this.AcademyIsOpenedToJoin && (from m in userEditContext.Alliance.Membership.Members
				where m.RankId == AllianceMemberRankId.Trainee
				select m).Count<AllianceMember>() > 0)
				{
					AppModel.Notifications.Push("forms-formClan-ClanSettings-academyCantBeDisabled", NotificationGroupId.Alliance);
					return;
				}
			}
			Language language = this._languages[this.LanguageContext.Index];
			int level;
			// If the level text does not parse as a number, the level falls back to the snapshot,
			// and it then counts as unchanged.
			if (!int.TryParse(this.RequiredLevelValue.Value, out level))
			{
				level = this._modelReqLevel;
			}
			// Each setting is sent as null when it equals its snapshot, so the command carries
			// only the changes. For example, editing only the outer message sends null for the
			// inner message, required level, language and academy data.
			string innerMessage = this._modelInnerMessage.Equals(this.InnerMessage.Text.Value) ? null : this.InnerMessage.Text.Value;
			string outerMessage = this._modelOuterMessage.Equals(this.OuterMessage.Text.Value) ? null : this.OuterMessage.Text.Value;
			int? requiredLevel = (this._modelReqLevel != level) ? new int?(level) : default(int?);
			Language? clanLanguage = (this._modelClanLanguage != language) ? new Language?(language) : default(Language?);
			AllianceAcademyData allianceAcademyData = (this._modelIsClanAcademyEnabled != this.AcademyIsOpenedToJoin) ? new AllianceAcademyData
			{
				AcademyEnabled = this.AcademyIsOpenedToJoin
			} : null;
			// The form returns to the previous form only when the command succeeds.
			new UpdateAllianceSettingsCmd(innerMessage, outerMessage, requiredLevel, true, clanLanguage, allianceAcademyData, null, false).IfOk(delegate(IGameCmd updateCmd)
			{
				AppViewModel.Forms.OpenPrevious();
			}).Execute();
		}

		/// <summary>
		/// The calculator is bounded by _minRequiredLevel and _maxRequiredLevel and starts at the
		/// stored level, not at the currently edited value. It is also told to ignore the minimum
		/// while the player is typing.
		/// </summary>
		public void OpenCalculator()
		{
			AppViewModel.Popups.Open(PopupType.CalculatorPopup, new CalculatorPopupContext.State
			{
				NeedToUseSignedValues = false,
				SimpleValue = true,
				OnOkClickAction = new Action<CalculatorDataFields>(this.OnCalculatorValueSet),
				StickToLeft = true,
				MinValue = new int?(this._minRequiredLevel),
				MaxValue = new int?(this._maxRequiredLevel),
				FirstInitialValue = new int?(this._modelReqLevel),
				IgnoreMinValueDuringInput = new bool?(true)
			});
		}

		/// <summary>
		/// int.Parse throws if FirstField is not integer text. The parsed value goes into
		/// RequiredLevelValue, which Save parses again.
		/// </summary>
		public void OnCalculatorValueSet(CalculatorDataFields data)
		{
			this.RequiredLevelValue.Set(int.Parse(data.FirstField));
		}

		public class State
		{
		}

		/// <summary>
		/// An editable text plus a "used/limit" label that the view binds to. Set must be called
		/// before CharactersLimit means anything, because it starts at 0.
		/// </summary>
		public class TextInputContext : SimpleContext
		{
			public StringProperty Text = new StringProperty();

			public StringProperty CharactersUsed = new StringProperty();

			public bool Edited { get; private set; }

			public int CharactersLimit { get; private set; }

			/// <summary>
			/// Clamps a negative limit to 0, turns null text into an empty string and truncates
			/// longer text. For example, Set("abcdefghijklmnopq", 14) stores "abcdefghijklmn".
			/// </summary>
			public void Set(string text, int charactersLimit)
			{
				if (charactersLimit < 0)
				{
					charactersLimit = 0;
				}
				if (text == null)
				{
					text = string.Empty;
				}
				this.CharactersLimit = charactersLimit;
				if (text.Length > charactersLimit)
				{
					text = text.Substring(0, charactersLimit);
				}
				this.Text.Set(text);
				this.UpdateCharactersUsed();
				// Cleared after the direct UpdateCharactersUsed call above, which sets it. Edited
				// therefore becomes true only when later Text changes reach the handler.
				this.Edited = false;
				// Removing before adding keeps exactly one handler attached, however many times
				// Set is called.
				this.Text.OnChange -= new NotifyPropertyChanged(this.UpdateCharactersUsed);
				this.Text.OnChange += new NotifyPropertyChanged(this.UpdateCharactersUsed);
			}

			private void UpdateCharactersUsed()
			{
				// Produces text like "[82BDF9]120[-] <localized word> [82BDF9]400[-]": the current
				// length and the limit, each wrapped in a colour tag.
				this.CharactersUsed.Set(string.Format("{0}{1}[-] {2} {0}{3}[-]", new object[]
				{
					"[82BDF9]",
					(this.Text.Value != null) ? this.Text.Value.Length : 0,
					Localizer.Instance.Localize("forms-formClanDescription_symbols_from"),
					this.CharactersLimit
				}));
				this.Edited = true;
			}
		}
	}

	/// <summary>
	/// Read-only clan summary, rebuilt on each Refresh. It also updates when the wonder bonus
	/// changes, and it stores the wonder id for OnBonusNameClick.
	/// </summary>
	public class MyClanContext : RefreshableContext
    {
		private long? _wonderId;

		public readonly StringProperty ClanName;

		public readonly IntProperty PlaceInRating;

		public readonly StringProperty InfluenceArea;

		public readonly Collection<ClanAchievementContext> Achievements;

		public readonly StringProperty DescriptionOuter;

		public readonly StringProperty DescriptionInner;

		public readonly StringProperty RequiredLevel;

		public readonly StringProperty Members;

		public readonly StringProperty Trainee;

		public readonly BoolProperty AcademyEnabled;

		public readonly AllianceEmblemContext ClanIcon;

		public readonly WonderKingContext KingData;

		public readonly BoolProperty CanChangeSettings;

		public MyClanContext()
		{
			this.ClanName = new Assets.ViewModel.Base.Common.Contextes.Core.StringProperty();
			this.PlaceInRating = new Assets.ViewModel.Base.Common.Contextes.Core.IntProperty();
			this.InfluenceArea = new Assets.ViewModel.Base.Common.Contextes.Core.StringProperty();
			this.Achievements = new Assets.ViewModel.Base.Common.Contextes.Core.Collection<ClanAchievementContext>();
			this.DescriptionOuter = new Assets.ViewModel.Base.Common.Contextes.Core.StringProperty();
			this.DescriptionInner = new Assets.ViewModel.Base.Common.Contextes.Core.StringProperty();
			this.RequiredLevel = new Assets.ViewModel.Base.Common.Contextes.Core.StringProperty();
			this.Members = new Assets.ViewModel.Base.Common.Contextes.Core.StringProperty();
			this.Trainee = new Assets.ViewModel.Base.Common.Contextes.Core.StringProperty();
			this.AcademyEnabled = new Assets.ViewModel.Base.Common.Contextes.Core.BoolProperty();
			this.ClanIcon = new Assets.ViewModel.Base.Forms.Embassy.Emblem.AllianceEmblemContext();
			this.KingData = new Assets.ViewModel.Base.Forms.Wonder.WonderKingContext();
			this.CanChangeSettings = new Assets.ViewModel.Base.Common.Contextes.Core.BoolProperty();
		}

		protected override void Subscribe(UserReadContext user)
		{
			Subscriber.Enable(user.Alliance.OnChanged);
			Subscriber.Enable(user.Alliance.OnWonderBonusChanged);
		}

		protected override void Refresh(UserReadContext user)
		{
			// Without an alliance, the properties keep whatever values they held before.
			if (!user.Alliance.HasAlliance)
			{
				return;
			}
			this.ClanName.Set(user.Alliance.Name);
			// The position is shown one-based, so a RatingLevelPosition of 0 is displayed as place
			// 1.
			this.PlaceInRating.Set(user.Alliance.RatingLevelPosition + 1);
			System.Collections.ObjectModel.ReadOnlyCollection<AllianceMember> members = user.Alliance.Membership.Members;
			// Trainees are counted separately from the rest. For example, 25 members including 5
			// trainees, with a limit of 30, shows "20 / 30".
			int traineeCount = members.Count((AllianceMember m) => m.RankId == AllianceMemberRankId.Trainee);
			int memberCount = members.Count - traineeCount;
			this.AcademyEnabled.Set(user.Alliance.Academy != null && user.Alliance.Academy.AcademyEnabled);
			this.Members.Set(string.Concat(new object[]
			{
				memberCount,
				" / ",
				user.Alliance.Membership.MembersLimit
			}));
			// The trainee label is null while the academy is disabled, and otherwise shows the
			// count over the academy limit.
			this.Trainee.Set(this.AcademyEnabled ? (traineeCount + " / " + StaticData.Current.AllianceData.AcademyLimit) : null);
			this.InfluenceArea.Set(AllianceInfoHelper.GetAllianceOccupiedTerritoryString(user.Alliance.RatingValue, false));
			this.DescriptionOuter.Set(string.IsNullOrEmpty(user.Alliance.Appearance.ExtendedDescription) ? string.Empty : user.Alliance.Appearance.ExtendedDescription);
			this.DescriptionInner.Set(string.IsNullOrEmpty(user.Alliance.Appearance.Description) ? string.Empty : user.Alliance.Appearance.Description);
			// Here only a null level falls back to MinimumMemberLevel; the stored value is shown
			// otherwise.
			this.RequiredLevel.Set(Localizer.Instance.Localize("forms-formConculate_groupCreateAlliance_forEntry_lvl", new object[]
			{
				(user.Alliance.Membership.RequiredMemberLevel == null) ? StaticData.Current.AllianceData.MinimumMemberLevel : user.Alliance.Membership.RequiredMemberLevel.Value
			}));
			// Replaced with a new collection, then filled with one entry per static achievement
			// type. Each entry is paired with the alliance's achievement of that type, or null if
			// there is none.
			this.Achievements.Set(new Collection<ClanAchievementContext>());
			AllianceAchievementType[] achievementTypes = StaticData.Current.AllianceData.AchievementTypes;
			for (int i = 0; i < achievementTypes.Length; i++)
			{
				AllianceAchievementType achievementType = achievementTypes[i];
				ClanAchievementContext clanAchievementContext = new ClanAchievementContext();
				AllianceAchievement achievement = (
					from a in user.Alliance.Achievement.Achievements
					where a.TypeId == achievementType.TypeId
					select a).FirstOrDefault<AllianceAchievement>();
				clanAchievementContext.Set(achievementType, achievement);
				this.Achievements.Add(clanAchievementContext);
			}
			this.CanChangeSettings.Set((int)user.Alliance.CurrentMember.RankId <= 20);
			// When a note exists for the alliance, the king data and emblem come from it.
			// Otherwise the emblem is built from the appearance data, and KingData keeps its
			// previous value.
			AllianceNote allianceNote = AppModel.AllianceNotes[user.Alliance.Id];
			if (allianceNote != null)
			{
				this.KingData.Set(allianceNote);
				this.ClanIcon.Set(allianceNote);
			}
			else
			{
				this.ClanIcon.Set(user.Alliance.Appearance.Logo, user.Alliance.Id, user.Alliance.Name, false);
			}
			// Stored for OnBonusNameClick, which does nothing when the alliance has no wonder.
			this._wonderId = user.Alliance.WonderId;
		}

		public void OnPreferencesClick()
		{
			AppViewModel.Forms.Open(FormType.ClanPreferencesForm, null);
		}

		public void OnBonusNameClick()
		{
			if (!this._wonderId.HasValue)
			{
				return;
			}
			// Opens the wonder info form on its Bonuses tab for the stored wonder.
			AppViewModel.Forms.Open(FormType.WonderInfoForm, new WonderInfoContext.State
			{
				TabToOpen = new WonderInfoContext.Tab?(WonderInfoContext.Tab.Bonuses),
				WonderId = this._wonderId.Value
			});
		}
	}
}
