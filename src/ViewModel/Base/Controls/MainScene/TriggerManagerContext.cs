/*
 * Manages a single active trigger-pack offer and decides when to show its popup. Refresh asks
 * TriggerManager for the current pack quest and replaces _activePack when the id changes; it also
 * starts preloading that pack's item icons and quest pictures. The popup opens at most once per
 * pack, and only when all of these hold: the quest is open, its discount data exists, every sprite
 * has loaded, no form other than BankFormTDR is on screen, and the sign-in delay measured from
 * Initialize has passed. These checks run on the normalized refresh, when a form chain closes, and
 * when the last sprite arrives. Form state changes also push client trigger events for opening the
 * tech tree and for leaving the bank without buying.
 */
using Assets.Model.Base;
using Assets.Model.Base.Common.Misc;
using Assets.Model.Base.Gameplay;
using Assets.Model.Base.Gameplay.Items.Data;
using Assets.Model.Base.Gameplay.Quests;
using Assets.Model.Base.Gameplay.Quests.Data;
using Assets.Model.Base.Gameplay.Stats;
using Assets.Model.Base.Gameplay.Triggers;
using Assets.Model.Base.Gameplay.Troops;
using Assets.ViewModel.Base.Common.Contextes;
using Assets.ViewModel.Base.Common.Contextes.Core;
using Assets.ViewModel.Base.Common.Navigation;
using Assets.ViewModel.Base.Forms.Bank;
using Assets.Views.Base;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Assets.ViewModel.Base.Controls.MainScene
{
public class TriggerManagerContext : RefreshableContext
{
	/// <summary>
	/// Counts loaded sprites for one quest. When the total is zero, IsLoaded is true from the
	/// start.
	/// </summary>
	private class TriggerSpritesState
	{
		private readonly int _totalSpritesCount;

		private int _spritesLoaded;

		public bool IsLoaded => _spritesLoaded >= _totalSpritesCount;

		public TriggerSpritesState(int totalSpritesCount)
		{
			_spritesLoaded = 0;
			_totalSpritesCount = totalSpritesCount;
		}

		/// <summary>
		/// The method keeps returning true for every call once the total has been reached. With a
		/// total of 3, the calls return false, false, true, and then true again on any further
		/// call.
		/// </summary>
		public bool IncrementAndCheckCount()
		{
			return ++_spritesLoaded >= _totalSpritesCount;
		}
	}

	private class TriggerPack
	{
		public readonly int QuestId;

		public bool WasShown
		{
			get;
			private set;
		}

		public TriggerPack(int questId)
		{
			WasShown = false;
			QuestId = questId;
		}

		public void SetShown()
		{
			WasShown = true;
		}

		public Quest GetQuest(UserReadContext user)
		{
			return user.Quests[QuestId];
		}

		public DiscountQuestData GetDiscountData(UserReadContext user)
		{
			return user.Quests.GetDepositDiscountQuest(QuestId);
		}

		/// <summary>
		/// This overload tests whether the quest is opened; the other overload instead tests
		/// whether deposit-discount data exists.
		/// </summary>
		public bool IsAlive(UserReadContext user)
		{
			return user.Quests.IsOpened(QuestId);
		}

		public bool IsAlive(UserReadContext user, out DiscountQuestData discount)
		{
			discount = user.Quests.GetDepositDiscountQuest(QuestId);
			return discount != null;
		}

		/// <summary>
		/// Returning true means the delay is skipped. That happens when the offer is already read
		/// or is not a Trigger offer. Otherwise the delay is skipped only when the closed form is
		/// listed for the offer's trigger group, for example ClanForm for JoinedAClan. With no
		/// closed form, or an Undefined group, the delay applies.
		/// </summary>
		private static bool ShouldIgnoreSignInTimeout(DiscountQuestData data, FormType? closedFormType)
		{
			if (data.DepositDiscount.PromotionOffer.State == TriggerPromotionStateId.IsRead || data.DepositDiscount.PromotionOffer.TypeId != PromotionOfferTypeId.Trigger)
			{
				return true;
			}
			if (!closedFormType.HasValue)
			{
				return false;
			}
			if (data.DepositDiscount.PromotionOffer.TriggerTypeId.GetValueOrDefault() == TriggerGroupId.Undefined)
			{
				return false;
			}
			List<FormType> value;
			return IgnoreSignInTimeoutCases.TryGetValue(data.DepositDiscount.PromotionOffer.TriggerTypeId.GetValueOrDefault(), out value) && value.Contains(closedFormType.Value);
		}

		/// <summary>
		/// The delay is the offer's ShowDelayMinutes when it is a trigger offer with a positive
		/// value, and one minute otherwise. For example, with a 5-minute offer this returns true
		/// once server UTC time is later than from plus 5 minutes.
		/// </summary>
		public bool CheckSignInTimeout(UserReadContext user, DateTime from, FormType? closedFormType, DiscountQuestData discount = null)
		{
			DiscountQuestData discountQuestData = discount ?? GetDiscountData(user);
			if (ShouldIgnoreSignInTimeout(discountQuestData, closedFormType))
			{
				return true;
			}
			bool useOfferDelay = discountQuestData != null && discountQuestData.DepositDiscount.IsTrigger && discountQuestData.DepositDiscount.PromotionOffer.ShowDelayMinutes > 0.0;
			TimeSpan timeSpan = useOfferDelay ? TimeSpan.FromMinutes(discountQuestData.DepositDiscount.PromotionOffer.ShowDelayMinutes) : DefaultShowDelayTime;
			DateTime time = from.Add(timeSpan);
			return AppModel.ServerTime.UtcNow > time;
		}
	}

	private static readonly TimeSpan DefaultShowDelayTime = TimeSpan.FromMinutes(1.0);

	/// <summary>
	/// This table maps a trigger group to the forms whose closing lets its popup skip the sign-in
	/// delay.
	/// </summary>
	private static readonly Dictionary<TriggerGroupId, List<FormType>> IgnoreSignInTimeoutCases = new Dictionary<TriggerGroupId, List<FormType>>
	{
		{
			TriggerGroupId.JoinedAClan,
			new List<FormType> { FormType.ClanForm }
		}
	};

	/// <summary>
	/// A current form of one of these types still counts as "all forms closed" in
	/// AreAllFormsClosed.
	/// </summary>
	private static readonly FormType[] FormExceptions = new FormType[] { FormType.BankFormTDR };

	private TriggerPack _activePack;

	/// <summary>
	/// This is the reference time for the sign-in delay, set once in Initialize.
	/// </summary>
	private DateTime _startTime;

	/// <summary>
	/// This holds the newest deposit time, recorded when the bank form opens and compared against
	/// when it closes.
	/// </summary>
	private DateTime _lastDepositTime;

	/// <summary>
	/// Entries are added on the first check of a quest and never removed here, so later checks only
	/// read the stored state and never restart loading.
	/// </summary>
	private readonly Dictionary<int, TriggerSpritesState> _loadingStateByQuestId = new Dictionary<int, TriggerSpritesState>();

	public event Action OnTriggerOfferShown;

	/// <summary>
	/// The quest id is returned only when the full readiness check passes (including sprites) and
	/// the offer state is IsRead; otherwise the id is -1.
	/// </summary>
	public bool TryGetReadTrigger(UserReadContext user, out int triggerQuestId)
	{
		triggerQuestId = -1;
		if (!CheckTriggerAndPreloadIfHaveTo(user, out DiscountQuestData discountData))
		{
			return false;
		}
		if (discountData.DepositDiscount.PromotionOffer.State != TriggerPromotionStateId.IsRead)
		{
			return false;
		}
		triggerQuestId = _activePack.QuestId;
		return true;
	}

	/// <summary>
	/// Unlike TryGetReadTrigger, this does not require the quest to be open or the sprites to be
	/// loaded.
	/// </summary>
	public bool HasReadTrigger(UserReadContext user)
	{
		return _activePack != null && _activePack.GetDiscountData(user)?.DepositDiscount.PromotionOffer.State == TriggerPromotionStateId.IsRead;
	}

	public bool IsTriggerAlive(UserReadContext user, int questId)
	{
		return _activePack != null && _activePack.QuestId == questId && _activePack.IsAlive(user);
	}

	protected override void OnEnabled()
	{
		AppViewModel.Forms.OnFormStateChanged += OnFormStateChanged;
		AppViewModel.Forms.OnChainClosed += OnFormsClosed;
	}

	protected override void OnDisabled()
	{
		AppViewModel.Forms.OnFormStateChanged -= OnFormStateChanged;
		AppViewModel.Forms.OnChainClosed -= OnFormsClosed;
	}

	protected override void Initialize(UserReadContext user)
	{
		_startTime = AppModel.ServerTime.UtcNow;
	}

	protected override void Subscribe(UserReadContext user)
	{
		// Quest state changes drive Refresh. The normalized path is handled by RefreshOnNormalized
		// until that method turns it off.
		Subscriber.Enable(user.Quests.StatesChanged);
		Subscriber.EnableOnNormalized();
	}

	protected override void Refresh(UserReadContext user)
	{
		int? triggerPackId = TriggerManager.GetTriggerPackId(user);
		// When the id is unchanged, the existing pack is kept, so its WasShown flag survives
		// repeated refreshes. A new id replaces the pack, which can then be shown again.
		if (!triggerPackId.HasValue || (_activePack != null && _activePack.QuestId == triggerPackId.Value))
		{
			return;
		}
		SetCurrentTrigger(user, triggerPackId.Value);
	}

	/// <summary>
	/// The normalized refresh stops once the pack is gone. When the delay has passed, it also stops
	/// and attempts the popup once. Until then it stays on and checks again on the next normalized
	/// refresh.
	/// </summary>
	protected override void RefreshOnNormalized(UserReadContext user)
	{
		if (_activePack == null || !_activePack.IsAlive(user, out var discount))
		{
			Subscriber.DisableOnNormalized();
		}
		else if (_activePack.CheckSignInTimeout(user, _startTime, null, discount))
		{
			Subscriber.DisableOnNormalized();
			TryShowPopup(user);
		}
	}

	private void TryShowPopup(UserReadContext user, FormType? closedFormType = null)
	{
		if (CanShowPopup(user, closedFormType))
		{
			ShowPopup();
		}
	}

	/// <summary>
	/// The checks run in order, and CheckTriggerAndPreloadIfHaveTo may start sprite loading as a
	/// side effect. Passing closedFormType lets a matching form close bypass the delay.
	/// </summary>
	private bool CanShowPopup(UserReadContext user, FormType? closedFormType)
	{
		if (_activePack == null)
		{
			return false;
		}
		if (_activePack.WasShown)
		{
			return false;
		}
		if (!CheckTriggerAndPreloadIfHaveTo(user))
		{
			return false;
		}
		if (!AreAllFormsClosed())
		{
			return false;
		}
		if (!_activePack.CheckSignInTimeout(user, _startTime, closedFormType))
		{
			return false;
		}
		return true;
	}

	private void ShowPopup()
	{
		// WasShown is set before the popup opens, so later calls to CanShowPopup reject this pack.
		_activePack.SetShown();
		AppViewModel.Alerts.Open(PopupType.TriggerPackPopup, new TriggerPackPopupContext.State
		{
			TriggerQuestId = _activePack.QuestId
		});
		this.OnTriggerOfferShown.NullSafeInvoke();
	}

	/// <summary>
	/// The new pack gets a fresh preload, and the normalized path is re-enabled so its delay is
	/// checked again.
	/// </summary>
	private void SetCurrentTrigger(UserReadContext user, int questId)
	{
		_activePack = new TriggerPack(questId);
		CheckTriggerAndPreloadIfHaveTo(user);
		Subscriber.EnableOnNormalized();
	}

		private bool CheckTriggerAndPreloadIfHaveTo(UserReadContext user)
		{
			return CheckTriggerAndPreloadIfHaveTo(user, out DiscountQuestData _);
		}

		/// <summary>
		/// Returns true only when the quest is opened, both the quest and its discount data are
		/// non-null, and all of its sprites are loaded. discountData is filled whenever the open
		/// check passes, even if the sprite check then fails.
		/// </summary>
		private bool CheckTriggerAndPreloadIfHaveTo(UserReadContext user, out DiscountQuestData discountData)
		{
			discountData = null;
			if (_activePack == null)
			{
				return false;
			}
			if (!_activePack.IsAlive(user))
			{
				return false;
			}
			Quest quest = _activePack.GetQuest(user);
			discountData = _activePack.GetDiscountData(user);
			if (quest == null || discountData == null)
			{
				return false;
			}
			if (!CheckSpritesAndPreloadIfHaveTo(quest, discountData, user))
			{
				return false;
			}
			return true;
		}

	private bool CheckSpritesAndPreloadIfHaveTo(Quest quest, DiscountQuestData discountData, UserReadContext user)
	{
		// On repeated calls, the stored load state is returned and no new requests are made.
		if (_loadingStateByQuestId.ContainsKey(quest.Id))
		{
			return _loadingStateByQuestId[quest.Id].IsLoaded;
		}
		List<string> itemsIconUrls = GetItemsIconUrls(discountData);
		if (quest.PictureUrl != null)
		{
			itemsIconUrls.Add(quest.PictureUrl);
		}
		if (quest.PictureUrl2 != null)
		{
			itemsIconUrls.Add(quest.PictureUrl2);
		}
		// The state is registered before the loop, so OnSpriteLoaded can find it even when it runs
		// synchronously inside the loop.
		TriggerSpritesState value = new TriggerSpritesState(itemsIconUrls.Count);
		_loadingStateByQuestId.Add(quest.Id, value);
		for (int i = 0; i < itemsIconUrls.Count; i++)
		{
			string url = itemsIconUrls[i];
			// A non-null return is counted at once with showPopup false, since the caller decides
			// from the return value. A null return counts later through the callback, which may
			// open the popup. For example, with two icons and one picture (total 3), one hit gives
			// 1/3 here and the method returns false; the two callbacks then reach 3 and call
			// OnAllSpritesLoaded.
			if (AppView.Bundles.GetOrWaitAtlas(url, false, delegate
			{
				OnSpriteLoaded(quest.Id);
			}) != null)
			{
				OnSpriteLoaded(quest.Id, showPopup: false, user);
			}
		}
		return value.IsLoaded;
	}

	/// <summary>
	/// The closed form's type is passed on, so ShouldIgnoreSignInTimeout can waive the delay for
	/// listed forms.
	/// </summary>
	private void OnFormsClosed(FormType formType)
	{
		using (UserReadContext user = AppModel.ReadUser())
		{
			TryShowPopup(user, formType);
		}
	}

	private void OnSpriteLoaded(int questId, bool showPopup = true, UserReadContext user = null)
	{
		if (_loadingStateByQuestId.TryGetValue(questId, out TriggerSpritesState value) && value.IncrementAndCheckCount())
		{
			OnAllSpritesLoaded(questId, showPopup, user);
		}
	}

	/// <summary>
	/// A read context is opened only when the caller gave none, and only that context is disposed.
	/// The popup is attempted only if the quest is still the live active pack.
	/// </summary>
	private void OnAllSpritesLoaded(int questId, bool showPopup, UserReadContext user)
	{
		UserReadContext userReadContext = null;
		if (user == null)
		{
			userReadContext = (user = AppModel.ReadUser());
		}
		if (IsTriggerAlive(user, questId) && showPopup)
		{
			TryShowPopup(user);
		}
		if (userReadContext != null)
		{
			userReadContext.Dispose();
		}
	}

	private void OnFormStateChanged(IFormState formState)
	{
		using (UserReadContext user = AppModel.ReadUser())
		{
			switch (formState.Type)
			{
			case FormType.TechnologyFormTdr:
				if (formState.VisualCondition == FormVisualCondition.Opened)
				{
					AppModel.Triggers.PushEvent(ClientTriggerEventType.TechTreeOpened);
				}
				break;
			case FormType.BankFormTDR:
				if (formState.VisualCondition == FormVisualCondition.Closed)
				{
					// The bank visit counts as purchase-free unless some deposit is newer than the
					// one recorded when the bank opened.
					bool hasNewDeposits = user.Stats.Deposits != null && user.Stats.Deposits.Count > 0 && user.Stats.Deposits.Any((Deposit d) => d.Time > _lastDepositTime);
					if (!hasNewDeposits)
					{
						AppModel.Triggers.PushEvent(ClientTriggerEventType.NoPurchasesBankVisit);
					}
				}
				else if (formState.VisualCondition == FormVisualCondition.Opened)
				{
					if (user.Stats.Deposits != null && user.Stats.Deposits.Count > 0)
					{
						// With no deposits, DateTime.MinValue is stored, so any deposit made
						// during the visit counts as new.
						_lastDepositTime = user.Stats.Deposits.Max((Deposit d) => d.Time);
					}
					else
					{
						_lastDepositTime = DateTime.MinValue;
					}
				}
				break;
			}
		}
	}

		private static bool AreAllFormsClosed()
		{
			if (AppViewModel.Forms.CurrentForm != null)
			{
				return FormExceptions.Contains(AppViewModel.Forms.CurrentForm.Type);
			}
			return true;
		}

	/// <summary>
	/// Items are skipped when they have no icon URL, when they are missiles, or when they are
	/// troops whose first troop type lacks a bundle image.
	/// </summary>
	private static List<string> GetItemsIconUrls(DiscountQuestData discountData)
	{
		List<string> list = new List<string>();
		List<ItemType> allItemTypes = discountData.DepositDiscount.PromotionOffer.GetAllItemTypes();
		for (int i = 0; i < allItemTypes.Count; i++)
		{
			ItemType itemType = allItemTypes[i];
			if (itemType.GraphicsInfo.IconUrl != null)
			{
				if (itemType.KindId == ItemKindId.Troops && !((TroopsTypeId)itemType.Troops.CountByType.First().Key).HasBundleImage())
				{
					continue;
				}
				if (itemType.KindId != ItemKindId.Missile)
				{
					list.Add(itemType.GraphicsInfo.IconUrl);
				}
			}
		}
		return list;
	}
}
}
