/*
 * Shows the progress of one quest's first completion condition, with an optional boost button. Set
 * and SetRequiredObject choose the quest and the scene object it waits on. Subscribe then wires
 * quest-state changes and per-tick updates. Refresh recomputes progress, visibility and boost data
 * in that order, because UpdateProgress fills _requiredAmount and _doneAmount, which the other two
 * steps read. RefreshOnNormalized re-runs only the progress step each tick until the construction
 * ends. OnBoostClick uses the troop order or object stored by SetBoostInfo to buy a free boost or
 * to open the paid boost popup.
 */
using System;
using Assets.Model.Base;
using Assets.Model.Base.Gameplay;
using Assets.Model.Base.Gameplay.Common;
using Assets.Model.Base.Gameplay.Common.SceneObjects;
using Assets.Model.Base.Gameplay.Quests.Completions;
using Assets.Model.Base.Gameplay.Quests.Data;
using Assets.Model.Base.Gameplay.Shop.Commands;
using Assets.Model.Base.Gameplay.Troops;
using Assets.Model.Base.Network.GameServer;
using Assets.ViewModel.Base.Common.Contextes;
using Assets.ViewModel.Base.Common.Contextes.Core;
using Assets.ViewModel.Base.Forms.Boost;

namespace Assets.ViewModel.Base.Forms.Quests
{
	public class QuestProgressContext : RefreshableContext
	{
		/// <summary>
		/// Quests with this prototype id are subscribed even without completions, and their
		/// progress stays visible until they are completed.
		/// </summary>
		private const int BuildArmyTossQuestId = 200184;

		private UserRef<QuestState> _questStateRef;
		private UserRef<SceneObject> _requiredUserRef;
		/// <summary>
		/// Left null by the technology branch of UpdateProgress and by completions with no matching
		/// branch; read by UpdateProgressVisibility and SetBoostInfo.
		/// </summary>
		private int? _requiredAmount;
		private int? _doneAmount;
		/// <summary>
		/// While true, UpdateProgress writes ProgressValue and ProgressTimeLeft. It is cleared once
		/// timeLeft has a value. Because timeLeft starts at 0, stats and battle completions clear
		/// it on the first update after Set.
		/// </summary>
		private bool _restarted;

		/// <summary>
		/// Selects the troop-order branch in SetBoostInfo and the troop part of the boost button
		/// rule.
		/// </summary>
		private bool _troopConstructionInProgress;

		/// <summary>
		/// Written by SetBoostInfo on every refresh and read by OnBoostClick to choose what gets
		/// boosted.
		/// </summary>
		private UserRef<TroopsOrder> _requiredTroopOrderRef;
		private int? _troopOrderTypeId;

		public readonly FloatProperty ProgressValue = new FloatProperty();
		public readonly FloatProperty ProgressTimeLeft = new FloatProperty();
		public readonly StringProperty ProgressTitle = new StringProperty();
		public readonly BoolProperty BoostButtonVisibility = new BoolProperty();
		public readonly StringProperty BoostCost = new StringProperty();
		public readonly BoolProperty IsEnoughRes = new BoolProperty();
		public readonly BoolProperty FreeBoost = new BoolProperty();
		public readonly BoolProperty IsEmptyProgress = new BoolProperty();
		public readonly StringProperty BoostText = new StringProperty();
		public readonly BoolProperty ProgressVisibility = new BoolProperty();

		public event Action<UserReadContext> OnProgressVisibilityRefreshed;

		public void Set(UserRef<QuestState> questStateRef)
		{
			_restarted = true;
			_troopConstructionInProgress = false;
			_questStateRef = questStateRef;
			// The required object is cleared here, so a caller that needs one must call
			// SetRequiredObject after Set.
			_requiredUserRef.Reset();
			
			ProgressTimeLeft.Set(0);
			MarkAsDirtyAndResubscribe();
		}

		/// <summary>
		/// This does not mark the context dirty; the new object is only used on the next refresh or
		/// tick.
		/// </summary>
		public void SetRequiredObject(UserRef<SceneObject> userRef)
		{
			_requiredUserRef = userRef;
		}

		protected override void Subscribe(UserReadContext user)
		{
			if (user == null || !AppModel.IsActive || _questStateRef.IsNull)
				return;

			var state = _questStateRef.Get(user);
			// Without completions there is nothing to track, except for the special prototype.
			if (state.Completions == null && state.PrototypeId != BuildArmyTossQuestId)
				return;

			Subscriber.Enable(user.Quests.QuestStateChanged, state);
			Subscriber.EnableOnNormalized();
		}

		protected override void RefreshOnNormalized(UserReadContext user)
		{
			if (_questStateRef.IsNull)
				return;
			var state = _questStateRef.Get(user);
			var completion = state.Completions != null ? state.Completions[0] : null;
			if (completion == null)
				return;
			var sceneObject = _requiredUserRef.Get(user);
			UpdateProgress(user, completion);
			// Ticking continues while no required object is set, or while it is under construction
			// with time left. Otherwise per-tick refresh is turned off.
			if (sceneObject == null || (sceneObject.ConstructionInfo.IsInProgress && ProgressTimeLeft != null && Math.Abs(ProgressTimeLeft.Value) > Constants.DoubleEpsilon))
				return;
			Subscriber.DisableOnNormalized();
		}

		protected override void Refresh(UserReadContext user)
		{
			if (_questStateRef.IsNull)
				return;
			var state = _questStateRef.Get(user);
			if (state.Completions == null)
				return;
			// Assumes at least one completion; only the first one drives the display.
			var completion = state.Completions[0];
			var sceneObject = _requiredUserRef.Get(user);
			// UpdateProgress must run first: visibility and boost info read the amounts it just
			// stored.
			UpdateProgress(user, completion);
			UpdateProgressVisibility(user);
			SetBoostInfo(user, sceneObject, completion);

			if (!_questStateRef.IsNull && state.StateId == QuestStateId.Completed)
				Subscriber.DisableOnNormalized();
			// Zero time left also stops ticks. This holds right after Set, which zeroes
			// ProgressTimeLeft, unless UpdateProgress writes a new value first.
			if (ProgressTimeLeft != null && Math.Abs(ProgressTimeLeft.Value) < Constants.DoubleEpsilon)
				Subscriber.DisableOnNormalized();
		}

		private void UpdateProgressVisibility(UserReadContext user)
		{
			if (_questStateRef.IsNull)
			{
				ProgressVisibility.Set(false);
			}
			else
			{
				var state = _questStateRef.Get(user);
				var sceneObject = _requiredUserRef.Get(user);
				var isArmadaQuest = state.PrototypeId == BuildArmyTossQuestId;
				if (isArmadaQuest)
					ProgressVisibility.Set(true);
				if (state.Completions == null && !isArmadaQuest)
					ProgressVisibility.Set(false);
				// For example, a troops completion needing 5 shows progress, while one needing 1
				// shows it only if the required object is under construction.
				ProgressVisibility.Set(state.StateId != QuestStateId.Completed
					&& ((sceneObject != null && sceneObject.ConstructionInfo.IsInProgress
						||(_doneAmount.HasValue && _requiredAmount.HasValue && _requiredAmount.Value > 1))
						|| state.PrototypeId == BuildArmyTossQuestId));
			}
			// Raised on every visibility update, whether or not the value changed.
			if (OnProgressVisibilityRefreshed != null)
				OnProgressVisibilityRefreshed(user);
		}

		/// <summary>
		/// The first non-null completion kind wins, in this order: building, troops, technology,
		/// stats, battle.
		/// </summary>
		private void UpdateProgress(UserReadContext user, QuestCompletion questCompletion)
		{

			if (questCompletion == null)
				return;
			var progress = 0f;
			var text = string.Empty;
			double? timeLeft = 0;
			var requiredSceneObject = _requiredUserRef.IsNull ? null : _requiredUserRef.Get(user);
			_requiredAmount = null;
			_doneAmount = null;
			var completionByBuilding = questCompletion.ByBuilding;
			var completionByTroops = questCompletion.ByTroops;
			var completionByTechnology = questCompletion.ByTechnology;
			var completionByStats = questCompletion.ByStats;
			var completionByBattle = questCompletion.ByBattle;
			
			if (completionByBuilding != null)
			{
				_requiredAmount = completionByBuilding.CountRequired;
				user.Sector.GetBuildingQuestImplProgress(questCompletion, requiredSceneObject, out progress, out text, out timeLeft);
				_doneAmount = completionByBuilding.CountBuilt;
			}
			else if (completionByTroops != null)
			{
				_requiredAmount = (int) completionByTroops.CountRequired;
				user.Troops.GetTroopsQuestImplProgress(questCompletion, out progress, out text, out timeLeft);
				// Requiring exactly one troop treats it as a single order that can be boosted.
				_doneAmount = (int) completionByTroops.CountBuilt;
				// Stays true once set, until Set switches to another quest.
				if (_requiredAmount == 1)
					_troopConstructionInProgress = true;
			}
			else if (completionByTechnology != null)
			{
				user.Technologies.GetTechnologyQuestImplProgress(questCompletion, requiredSceneObject, out progress, out text, out timeLeft);
			}
			else if (completionByStats != null)
			{
				var currentValue = (int)user.Stats.GetValue(completionByStats.StatsTypeId);
				// Caps the shown value at the requirement, e.g. a stat of 7 against 5 becomes 5
				// and reads "5/5".
				currentValue = currentValue > questCompletion.ByStats.ValueRequired ? (int) completionByStats.ValueRequired : currentValue;
				progress = (float) (currentValue / completionByStats.ValueRequired);
				text = string.Format("{0}/{1}", currentValue, completionByStats.ValueRequired);
				_requiredAmount = (int) completionByStats.ValueRequired;
				_doneAmount = currentValue;
			}
			else if (completionByBattle != null)
			{
				// Robbery counting applies only when no resource target is set; with a target,
				// only the next block runs.
				if (completionByBattle.InitialRobberyCount.HasValue && !completionByBattle.TargetResources.HasValue)
				{
					var currCount = completionByBattle.RobberyCount;
					// E.g. RobberyCount 4 against InitialRobberyCount 3 is capped to 3, giving
					// progress 1 and "3/3".
					currCount = completionByBattle.InitialRobberyCount.HasValue && currCount > completionByBattle.InitialRobberyCount.Value
						? completionByBattle.InitialRobberyCount.Value
						: currCount;
					progress = currCount/(float) (completionByBattle.InitialRobberyCount.Value);
					text = String.Format("{0}/{1}", currCount,completionByBattle.InitialRobberyCount);
					_requiredAmount = completionByBattle.InitialRobberyCount;
					_doneAmount = currCount;
				}
				if (completionByBattle.TargetResources.HasValue)
				{
					// Gathered resources are truncated to int and capped at the target before
					// building the "done/target" text.
					var currCount = (int) completionByBattle.GotResources;
					currCount = completionByBattle.TargetResources.HasValue && currCount > completionByBattle.TargetResources.Value
						? (int) completionByBattle.TargetResources.Value
						: currCount;
					var value = currCount / completionByBattle.TargetResources;
					progress = (float) value;
					text = String.Format("{0}/{1}", currCount,completionByBattle.TargetResources);
					_requiredAmount = (int) completionByBattle.TargetResources;
					_doneAmount = currCount;
				}
			}
			// True when there is text to show.
			IsEmptyProgress.Set(!String.IsNullOrEmpty(text));
			ProgressTitle.Set(text);
			// After the first timed update, only the title keeps changing here; value and time
			// left are not rewritten.
			if (!_restarted)
				return;
			ProgressValue.Set(progress);
			ProgressTimeLeft.Set(timeLeft.HasValue ? (float)timeLeft.Value : 0);
			if (timeLeft.HasValue)
				_restarted = false;
		}

		/// <summary>
		/// Builds the boost cost, free flag, affordability and button visibility. In the troop case
		/// with no order found, it returns early and keeps the previous boost properties.
		/// </summary>
		private void SetBoostInfo(UserReadContext user, SceneObject sceneObject, QuestCompletion questCompletion)
		{
			var state = _questStateRef.Get(user);
			var boostCost = 0;
			_troopOrderTypeId = null;
			_requiredTroopOrderRef.Reset();
			if (_troopConstructionInProgress)
			{
				var troopsOrder = user.Troops.GetTroopQuestSceneObject(questCompletion);
				if (troopsOrder == null)
					return;
				// A cost of 0 after the int cast counts as a free boost.
				boostCost = (int)user.Shop.GetInstantTroopsOrderPrice(troopsOrder).GoldMoney;
				_requiredTroopOrderRef = new UserRef<TroopsOrder>(user, troopsOrder);
				_troopOrderTypeId = troopsOrder.TypeId;
			}
			else if (sceneObject != null)
			{
				var resources = user.Shop.GetInstantObjectBoostPrice(sceneObject);
				if (resources != null)
					boostCost = (int)resources.GoldMoney;
			}
			FreeBoost.Set(boostCost == 0);
			BoostText.Set(FreeBoost
				? Model.Base.Common.Localization.Localizer.Instance.Localize("forms-techInfo-freeBoost")
				: Model.Base.Common.Localization.Localizer.Instance.Localize("forms-techInfo-boost"));
			BoostCost.Set(boostCost);
			IsEnoughRes.Set(user.Resources.Raw.GoldMoney >= boostCost);
			// Shown only for an unfinished quest with a boostable single target: a required object
			// under construction with required amount absent or 1, or a found troop order.
			BoostButtonVisibility.Set(state.StateId != QuestStateId.Completed
				&& ((sceneObject != null && sceneObject.ConstructionInfo.IsInProgress && (!_requiredAmount.HasValue || _requiredAmount == 1))
					|| (_troopConstructionInProgress && !_requiredTroopOrderRef.IsNull)));
		}


		private BoostTypeId GetBoostTypeId(SceneObject sceneObject)
		{
			if (sceneObject.IsBuilding)
				return BoostTypeId.InstantBuilding;
			if (sceneObject.IsTechnology)
				return BoostTypeId.InstantTechnology;
			// OnBoostClick calls this whenever a required object exists, so objects that are
			// neither buildings nor technologies end in this exception.
			throw new Exception("Uncommon BoostTypeId in QuestProgressContext");
		}

		public void OnBoostClick()
		{
			if (!AppModel.IsActive)
				return;
			BoostTypeId boostTypeId;
			long troopsOrderId = 0;
			SceneObject requiredObject;
			TroopsOrder requiredTroopOrder = null;
			// Refs are resolved inside the read context; commands and popups are issued only after
			// it is disposed.
			using (var ctx = AppModel.ReadUser())
			{
				var sceneObject = _requiredUserRef.Get(ctx);
				requiredObject = sceneObject;
				// Returns when neither the required object nor a troop order is set.
				if (sceneObject == null && _requiredTroopOrderRef.IsNull)
					return;
				boostTypeId = sceneObject != null ? GetBoostTypeId(sceneObject) : BoostTypeId.InstantTroopsOrder;
				if(!_requiredTroopOrderRef.IsNull)
				{
					requiredTroopOrder = _requiredTroopOrderRef.Get(ctx);
					troopsOrderId = requiredTroopOrder.Id;
				}
			}
			if (FreeBoost)
			{
				if (!_requiredUserRef.IsNull)
				{
					// A free object boost just marks the context dirty on success; a free troop
					// boost goes back to the previous form.
					new BuyBoostTdrCmd(boostTypeId, requiredObject)
						.IfOk(cmd => MarkAsDirty())
						.Execute();
				}
				else if(!_requiredTroopOrderRef.IsNull)
				{
					new BuyBoostTdrCmd(BoostTypeId.InstantTroopsOrder, troopsOrderId)
						.IfOk(cmd => AppViewModel.Forms.OpenPrevious())
						.Execute();
				}
			}
			else
			{
				// A paid boost prefers the troop order over the required object.
				if (!_requiredTroopOrderRef.IsNull && _troopOrderTypeId != null)
					AppViewModel.OverlayForms.Open(PopupType.BoostPopup, new BoostContext.State(requiredTroopOrder));
				else if (!_requiredUserRef.IsNull)
					AppViewModel.OverlayForms.Open(PopupType.BoostPopup, new BoostContext.State(requiredObject));
			}
		}
	}
}
