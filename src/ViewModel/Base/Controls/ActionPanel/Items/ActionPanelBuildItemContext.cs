/*
 * Drives one action-panel row for the worker at _workerIndex: its name, the building it works on,
 * progress and time left, and one action button. Refresh maps the worker's state into
 * _currentState and, for busy workers, picks a boost action in UpdateBoostButton. It then calls
 * RefreshOnNormalized, which fills progress and time and can switch the action to a free boost.
 * The click handlers open a fresh user read context and dispatch on _currentState and _actionType,
 * so they act on whatever the last refresh stored. Set changes the index and marks the row dirty
 * so it refreshes.
 */
using Assets.Model.Base.Common.Localization;
using Assets.Model.Base.Common.Misc;
using Assets.Model.Base.Gameplay;
using Assets.Model.Base.Gameplay.Common;
using Assets.Model.Base.Gameplay.Common.SceneObjects;
using Assets.Model.Base.Gameplay.Items.Data;
using Assets.Model.Base.Gameplay.Shop.Commands;
using Assets.Model.Base.Gameplay.Users;
using Assets.ViewModel.Base.Common.Contextes;
using Assets.ViewModel.Base.Common.Contextes.Core;
using Assets.ViewModel.Base.Forms;
using Assets.ViewModel.Base.Forms.Boost;
using Assets.ViewModel.Base.Forms.BuildingInfo;
using Assets.ViewModel.Base.Popups;
using System;
using Assets.Model.Base;

namespace Assets.ViewModel.Base.Controls.ActionPanel.Items
{
	public class ActionPanelBuildItemContext : RefreshableContext, ISettableContext<int>
	{
		/// <summary>
		/// Published to the view as ints through State: IsBusy 0, Ready 1, ReadyForBuy 2, Disabled
		/// 3.
		/// </summary>
		public enum States
		{
			IsBusy,
			Ready,
			ReadyForBuy,
			Disabled
		}

		/// <summary>
		/// Published through ActionType as ints 0 to 3 in declaration order; BoostBuilding switches
		/// on the cached value.
		/// </summary>
		private enum ActionTypes
		{
			BoostWithCrystals,
			FreeBoost,
			BuyWorker,
			BoostWithItems
		}

		public readonly IntProperty State = new IntProperty();

		public readonly StringProperty Name = new StringProperty();

		public readonly BoolProperty HasAction = new BoolProperty();

		public readonly StringProperty BuildingActionName = new StringProperty();

		public readonly IntProperty BuildingTypeId = new IntProperty();

		public readonly IntProperty BuildingLevel = new IntProperty();

		public readonly FloatProperty BuildingProgress = new FloatProperty();

		public readonly StringProperty TimeLeft = new StringProperty();

		public readonly IntProperty ActionType = new IntProperty();

		public readonly StringProperty ActionText = new StringProperty();

		public readonly IntProperty BoostCost = new IntProperty();

		public readonly StringProperty WorkerPrice = new StringProperty();

		/// <summary>
		/// Defaults to 0, so an item that is never Set shows the first worker.
		/// </summary>
		private int _workerIndex;

		/// <summary>
		/// Cached by Refresh for OnActionButtonClick and OnPopupActionButtonClick.
		/// </summary>
		private ActionPanelBuildItemContext.States _currentState;

		private ActionPanelBuildItemContext.ActionTypes _actionType;

		protected override void RefreshFake()
		{
			this.State.Set(2);
			this.Name.Set("Worker 1");
			this.HasAction.Set(true);
			this.ActionType.Set(2);
			this.BuildingTypeId.Set(100);
			this.BuildingProgress.Set(0.7f);
			this.TimeLeft.Set("12м. 33с.");
			this.WorkerPrice.Set("1300");
			this.ActionText.Set("Купить");
		}

		/// <summary>
		/// Marks dirty only on an actual change, so repeating the same index does not trigger a
		/// refresh.
		/// </summary>
		public void Set(int workerIndex)
		{
			if (this._workerIndex != workerIndex)
			{
				this._workerIndex = workerIndex;
				this.MarkAsDirty();
			}
		}

		protected override void Subscribe(UserReadContext user)
		{
			Subscriber.Enable(user.Workers.OnChanged);
			Subscriber.EnableOnNormalized();
			// Item changes matter because UpdateBoostButton picks item-based boosting when a
			// TimeBoost item is held.
			Subscriber.Enable(user.Items.ItemsChanged);
		}

		protected override void RefreshOnNormalized(UserReadContext user)
		{
			// An out-of-range index leaves every property as it was.
			if (this._workerIndex >= 0 && this._workerIndex < user.Workers.Workers.Length)
			{
				WorkerInfo workerInfo = user.Workers.Workers[this._workerIndex];
				SceneObject buildingObject = workerInfo.BuildingObject;
				if (buildingObject != null)
				{
					// While construction is just starting, a localized "started" text replaces the
					// timer and progress shows 0.
					if (buildingObject.ConstructionInfo.IsStartingProgress)
					{
						this.TimeLeft.SetLocalizedValue("forms-buildingInfo-upgradeControl-buildingWasStarted");
						this.BuildingProgress.Set(0f);
					}
					else
					{
						TimeSpan? leftTime = buildingObject.ConstructionInfo.LeftTime;
						this.TimeLeft.Set((leftTime.HasValue && leftTime.Value.TotalSeconds > 1.0) ? leftTime.Value.GetDateTimeString(DateFormatModes.Full, false, false, false) : string.Empty);
						int? progress = buildingObject.ConstructionInfo.Progress;
						// Progress 70 becomes 0.7; a missing value gives 0.
						this.BuildingProgress.Set(progress.HasValue ? ((float)progress.GetValueOrDefault() / 100f) : 0f);
						Resources instantObjectBoostPrice = user.Shop.GetInstantObjectBoostPrice(buildingObject);
						// A null price leaves BoostCost and the action unchanged. Otherwise
						// BoostCost takes the gold price truncated by the int cast (12.9 becomes
						// 12). A price of at most 0.0001 overrides the action chosen in
						// UpdateBoostButton with FreeBoost.
						if (instantObjectBoostPrice != null)
						{
							this.BoostCost.Set((int)instantObjectBoostPrice.GoldMoney);
							if (instantObjectBoostPrice.GoldMoney <= 0.0001)
							{
								this._actionType = ActionPanelBuildItemContext.ActionTypes.FreeBoost;
								this.ActionType.Set((int)ActionPanelBuildItemContext.ActionTypes.FreeBoost);
								this.ActionText.SetLocalizedValue("controls-actionPanel-build-freeBoostAction");
							}
						}
					}
				}
				else
				{
					this.TimeLeft.Set(string.Empty);
					this.BuildingProgress.Set(0f);
				}
			}
		}

		protected override void Refresh(UserReadContext user)
		{
			// An index outside the worker array fills the row with sample values instead.
			if (this._workerIndex < 0 || this._workerIndex >= user.Workers.Workers.Length)
			{
				this.RefreshFake();
			}
			else
			{
				WorkerInfo workerInfo = user.Workers.Workers[this._workerIndex];
				SceneObject buildingObject = workerInfo.BuildingObject;
				// Worker numbering in the name is 1-based: index 0 is shown as worker 1.
				this.Name.Set(Localizer.Instance.Localize("form-buildingShop-workerControl-name", new object[]
				{
					this._workerIndex + 1
				}));
				if (buildingObject != null)
				{
					this.BuildingTypeId.Set(buildingObject.Type.Id);
					this.BuildingLevel.Set(BuildingFormatHelper.GetBuildingPreviewLevel(buildingObject));
					this.BuildingActionName.Set(Localizer.Instance.Localize("form-buildingShop-workerControl-buildingInProgressText", new object[]
					{
						buildingObject.Type.Name,
						buildingObject.ConstructionInfo.Level + 1
					}));
				}
				else
				{
					this.BuildingActionName.Set(null);
				}
				switch (workerInfo.State)
				{
				case WorkerState.Busy:
					this._currentState = ActionPanelBuildItemContext.States.IsBusy;
					this.UpdateBoostButton(user);
					break;
				case WorkerState.Ready:
					this._currentState = ActionPanelBuildItemContext.States.Ready;
					this.HasAction.Set(false);
					break;
				// A disabled worker other than the first becomes ReadyForBuy: it publishes State
				// and WorkerPrice, which is 0 when there is no price, and returns early, skipping
				// RefreshOnNormalized. A disabled first worker becomes Disabled with no action.
				case WorkerState.Disabled:
					if (this._workerIndex > 0)
					{
						this._currentState = ActionPanelBuildItemContext.States.ReadyForBuy;
						this.State.Set((int)this._currentState);
						this.WorkerPrice.Set((workerInfo.Price == null) ? 0 : ((int)workerInfo.Price.GoldMoney));
						return;
					}
					this._currentState = ActionPanelBuildItemContext.States.Disabled;
					this.HasAction.Set(false);
					break;
				}
				// Runs before State is published, so a free-boost override of _actionType is
				// already in place for this refresh.
				this.RefreshOnNormalized(user);
				this.State.Set((int)this._currentState);
			}
		}

		public void OnBuildingClick()
		{
			using (UserReadContext userReadContext = AppModel.ReadUser())
			{
				WorkerInfo workerInfo = userReadContext.Workers.Workers[this._workerIndex];
				if (workerInfo != null && workerInfo.BuildingObject != null)
				{
					AppViewModel.Forms.Open(FormType.BuildingInfoForm, new BuildingInfoContext.State(workerInfo.BuildingObject));
				}
			}
		}

		/// <summary>
		/// ReadyForBuy opens the buy-worker popup, IsBusy boosts the building and Ready opens the
		/// building shop; Disabled does nothing.
		/// </summary>
		public void OnActionButtonClick()
		{
			ActionPanelBuildItemContext.States currentState = this._currentState;
			if (currentState != ActionPanelBuildItemContext.States.ReadyForBuy)
			{
				if (currentState != ActionPanelBuildItemContext.States.IsBusy)
				{
					if (currentState == ActionPanelBuildItemContext.States.Ready)
					{
						this.ShowBuildingShop();
					}
				}
				else
				{
					this.BoostBuilding();
				}
			}
			else
			{
				AppViewModel.OverlayForms.Open(PopupType.BuyWorkerPopup, new BuyWorkerPopupContext.State(null, null, false));
			}
		}

		/// <summary>
		/// For a buyable slot, asks for Yes/No confirmation and calls BuyWorker only on Yes.
		/// </summary>
		public void OnPopupActionButtonClick()
		{
			if (this._currentState == ActionPanelBuildItemContext.States.ReadyForBuy)
			{
				AppViewModel.Dialogs.OpenMessageBox(Localization.Get("controls_account_controls_buy_workers02"), new ButtonContext.AlertButtonData[]
				{
					new ButtonContext.AlertButtonData
					{
						Type = DialogResult.Yes
					},
					new ButtonContext.AlertButtonData
					{
						Type = DialogResult.No
					}
				}, delegate(DialogResult result)
				{
					if (result == DialogResult.Yes)
					{
						this.BuyWorker();
					}
				}, null, string.Empty, true, true, null, 0, 0, string.Empty, null, null);
			}
		}

		private void ShowBuildingShop()
		{
			AppViewModel.Forms.Open(FormType.BuildingShopForm, null);
		}

		/// <summary>
		/// The building reference, and the crystal price for a crystal boost, are captured inside
		/// the read context. The switch runs after that context is disposed. Returns early when the
		/// worker has no building.
		/// </summary>
		private void BoostBuilding()
		{
			Resources resources = null;
			SceneObject buildingRef;
			using (UserReadContext userReadContext = AppModel.ReadUser())
			{
				WorkerInfo workerInfo = userReadContext.Workers.Workers[this._workerIndex];
				if (workerInfo == null || workerInfo.BuildingObject == null)
				{
					return;
				}
				buildingRef = workerInfo.BuildingObject;
				if (this._actionType == ActionPanelBuildItemContext.ActionTypes.BoostWithCrystals)
				{
					resources = userReadContext.Shop.GetInstantObjectBoostPrice(workerInfo.BuildingObject);
				}
			}
			switch (this._actionType)
			{
			case ActionPanelBuildItemContext.ActionTypes.BoostWithCrystals:
				// The confirmation popup opens only when CheckAndShowMissingCrystalsPopup returns
				// true, and the boost command runs only from its OK callback.
				if (resources != null && MiniBankHelper.CheckAndShowMissingCrystalsPopup(resources))
				{
					AppViewModel.Popups.Open(PopupType.PurchaseConfirmationPopup, new PurchaseConfirmationContext.State
					{
						Resources = resources,
						OnOkClick = delegate
						{
							new BuyBoostTdrCmd(BoostTypeId.InstantBuilding, buildingRef, null, false).Execute();
						}
					});
				}
				break;
			case ActionPanelBuildItemContext.ActionTypes.FreeBoost:
				// A free boost executes the instant-building boost directly, without confirmation.
				new BuyBoostTdrCmd(BoostTypeId.InstantBuilding, buildingRef, null, false).Execute();
				break;
			case ActionPanelBuildItemContext.ActionTypes.BuyWorker:
				break;
			case ActionPanelBuildItemContext.ActionTypes.BoostWithItems:
				AppViewModel.OverlayForms.Open(PopupType.BoostPopup, new BoostContext.State(buildingRef));
				break;
			default:
				return;
			}
		}

		/// <summary>
		/// Returns without buying when the worker or its price is null or when the crystal check
		/// returns false. The purchase command runs after the read context is closed.
		/// </summary>
		private void BuyWorker()
		{
			using (UserReadContext userReadContext = AppModel.ReadUser())
			{
				WorkerInfo workerInfo = userReadContext.Workers.Workers[this._workerIndex];
				if (workerInfo == null || workerInfo.Price == null)
				{
					return;
				}
				if (!MiniBankHelper.CheckAndShowMissingCrystalsPopup(workerInfo.Price))
				{
					return;
				}
			}
			new BuyConstructionWorkerCmd().Execute();
		}

		private void UpdateBoostButton(UserReadContext user)
		{
			this.HasAction.Set(true);
			// Holding a TimeBoost item makes the button open the boost popup; otherwise it boosts
			// with crystals.
			this._actionType = (user.Items.HasItem(ItemKindId.TimeBoost) ? ActionPanelBuildItemContext.ActionTypes.BoostWithItems : ActionPanelBuildItemContext.ActionTypes.BoostWithCrystals);
			this.ActionType.Set((int)this._actionType);
			this.ActionText.SetLocalizedValue("controls-actionPanel-build-boostAction");
		}

		/// <summary>
		/// Reads through ReadUserOrUseCurrent and opens building info only for a Busy worker.
		/// </summary>
		public void OnShowCurrentBuilding()
		{
			using (UserReadContext userReadContext = AppModel.ReadUserOrUseCurrent())
			{
				WorkerInfo workerInfo = userReadContext.Workers.Workers[this._workerIndex];
				if (workerInfo != null)
				{
					if (workerInfo.State == WorkerState.Busy)
					{
						AppViewModel.Forms.Open(FormType.BuildingInfoForm, new BuildingInfoContext.State(workerInfo.BuildingObject));
					}
				}
			}
		}
	}
}
