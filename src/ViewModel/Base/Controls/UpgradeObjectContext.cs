/*
 * Drives an upgrade and construction control for one scene object. It targets either an existing
 * object to upgrade or a type and slot to build, and turns the user's read context into visibility
 * flags, progress, countdown text, boost price and the action button caption. Callers pick the
 * target with SetSceneObjectForUpgrade or SetSceneObjectForContruct. The base RefreshableContext
 * then calls Subscribe, Refresh and RefreshOnNormalized, and RefreshObject turns the normalized
 * refresh on or off. Button clicks go through OnActionButton and DoActionWithObject into Upgrade,
 * which sends one of several repair, build, robot or upgrade commands.
 */
namespace Assets.ViewModel.Base.Controls
{
	using System;
	using Assets.Model.Base;
	using Assets.Model.Base.Common;
	using Assets.Model.Base.Common.Localization;
	using Assets.Model.Base.Common.Misc;
	using Assets.Model.Base.Gameplay;
	using Assets.Model.Base.Gameplay.Common;
	using Assets.Model.Base.Gameplay.Common.SceneObjects;
	using Assets.Model.Base.Gameplay.Common.SceneObjectTypes;
	using Assets.Model.Base.Gameplay.Common.SceneObjectTypes.Info;
	using Assets.Model.Base.Gameplay.Items.Data;
	using Assets.Model.Base.Gameplay.Shop.Commands;
	using Assets.Model.Base.Gameplay.Static;
	using Assets.Model.Base.Gameplay.Users.Data;
	using Assets.ViewModel.Base.Common.Contextes;
	using Assets.ViewModel.Base.Common.Contextes.Core;
	using Assets.ViewModel.Base.Common.Misc;
	using Assets.ViewModel.Base.Forms.BuildingInfo;
	using Assets.ViewModel.Base.Forms.Boost;
	using Assets.ViewModel.Base.Popups;
	using System.Reflection;

	public class UpgradeObjectContext : RefreshableContext
	{

		#region fields

		private static readonly Model.Base.Common.Logging.ILog Log = Model.Base.Common.Logging.LogManager.GetLogger(MethodInfo.GetCurrentMethod().DeclaringType);
		private bool _isBroken;
		private bool _isBuilding;
		/// <summary>
		/// Written by ConstructionHelper.RefreshState in Refresh and RefreshOnNormalized, and read
		/// by RefreshFull and RefreshSimple, so it must be refreshed before they run.
		/// </summary>
		private ConstructionHelper.State _state;
		private bool _isDefensive;
		/// <summary>
		/// A null value means upgrade mode. When set, it and _slotId describe a building that is
		/// not bought yet.
		/// </summary>
		private SceneObjectType _typeToBuild;
		private int? _slotId;
		/// <summary>
		/// True only when a next level exists and that level's ConstructionSeconds is non-zero. It
		/// gates the progress bar in RefreshFull and RefreshAnimation.
		/// </summary>
		private bool _notImmidiateConstruction;
		/// <summary>
		/// Holds the InProgress value last handled by RefreshAnimation, so progress values are
		/// pushed only when that value changes.
		/// </summary>
		private bool _wereInProgress;
		/// <summary>
		/// Blocks cancel and repeated free boosts until the boost command finishes, is cancelled or
		/// fails.
		/// </summary>
		private bool _isBoostProcessInProgress;
		private Model.Base.Gameplay.Common.Resources _boostCost;
		/// <summary>
		/// _soFinder resolves the object being upgraded or built. _soRobotFinder resolves an
		/// existing object that the new type replaces.
		/// </summary>
		private readonly SceneObjectFinder _soFinder = new SceneObjectFinder();
		private readonly SceneObjectFinder _soRobotFinder = new SceneObjectFinder();
		/// <summary>
		/// True when construct mode was set without a current object. In that mode Upgrade creates
		/// a new building instead of sending a command.
		/// </summary>
		private bool _isConstructGoing;

		#endregion

		#region properties

		public readonly Property<bool> ProgressVisibility = new Property<bool>();

		public readonly Property<bool> UpgradeControllVisibility = new Property<bool>();

		public readonly Property<bool> CancelVisibility = new Property<bool>();

		public readonly Property<bool> BoostVisability = new Property<bool>();

		public readonly Property<bool> FreeBoost = new Property<bool>();

		public readonly FloatProperty WorkProgress = new FloatProperty();

		public readonly FloatProperty ConstructionLeftSeconds = new FloatProperty();

		public readonly StringProperty ActionButtonText = new StringProperty();

		public readonly StringProperty BoostCost = new StringProperty();

		public readonly StringProperty DurationText = new StringProperty();

		public readonly BoolProperty ForceBoost = new BoolProperty();

		public readonly BoolProperty IsUpgradable = new BoolProperty();

		public readonly BoolProperty IsEnoughRes = new BoolProperty();

		public readonly BoolProperty ActionButtonVisibility = new BoolProperty();

		public readonly BoolProperty InstantBuildVisibility = new BoolProperty();

		public readonly BoolProperty IsUnlocked = new BoolProperty();

		public readonly BoolProperty DurationTextVisibility = new BoolProperty();

		/// <summary>
		/// Raised from CallBuyCmd when BuyBuildingCmd starts, with the newly bought scene object.
		/// </summary>
		public event Action<UserReadContext, SceneObject> OnSceneObjectConstructionStarted;

		#endregion

		#region public

		/// <summary>
		/// Switches to upgrade mode. It clears the construct target and the robot object, so the
		/// robot path in Upgrade is reachable only after SetSceneObjectForContruct.
		/// </summary>
		public void SetSceneObjectForUpgrade(SceneObject sceneObjectRef)
		{
			_typeToBuild = null;
			_isConstructGoing = false;
			_soFinder.SetObject(sceneObjectRef);
			_soRobotFinder.Reset();
			MarkAsDirtyAndResubscribe();
			IsUpgradable.Set(true);
		}

		/// <summary>
		/// Unlike SetSceneObjectForUpgrade, this does not resubscribe. The object is resolved later
		/// in Subscribe through Buying.GetBuyingObject.
		/// </summary>
		public void SetSceneObjectForContruct(SceneObjectType type, int? slotId, SceneObject currentSotRef)
		{
			_soFinder.Reset();

			_isConstructGoing = currentSotRef == null;
			_slotId = slotId;
			_typeToBuild = type;

			_soRobotFinder.SetObject(currentSotRef);
		}

		#endregion

		#region protected

		protected override void Subscribe(UserReadContext user)
		{
			SceneObject sceneObject;

			// If the finder has no object, it falls back to the buying object for _typeToBuild and
			// stores it so later lookups find it. With neither, nothing is subscribed.
			if (_soFinder.GetCorrespondingObject(user) == null)
			{
				if (_typeToBuild == null)
				{
					return;
				}

				sceneObject = user.Buying.GetBuyingObject(_typeToBuild);
				_soFinder.SetObject(sceneObject);
			}
			else
			{
				sceneObject = _soFinder.GetCorrespondingObject(user);
			}

			Subscriber.Enable(sceneObject.BuyableOnChanged);
			Subscriber.Enable(user.Sector.OnBuildingsRemoved);
			Subscriber.Enable(sceneObject.ConstructionInfo.Constructable.OnConstructionStarted);
			Subscriber.Enable(sceneObject.ConstructionInfo.Constructable.OnTypeChanged);
			Subscriber.EnableOnNormalized(user);
			Subscriber.Enable(user.Buying.OnBuyingUpdated);
			// Only boosts applied to this object's id trigger a refresh.
			Subscriber.Enable<long>(
				user.Buying.OnBoostApplied,
				id => sceneObject.Id == id);
		}

		protected override void Refresh(UserReadContext user)
		{
			var sceneObject = _soFinder.GetCorrespondingObject(user);
			// The object is gone, so all subscriptions are dropped and no properties are touched.
			if (sceneObject == null)
			{
				Subscriber.Unsubscribe();
				return;
			}
			_isDefensive = sceneObject.Type.BuildingInfo.IsDefensive;
			// Must run before RefreshFull, which switches on _state.
			ConstructionHelper.RefreshState(user, sceneObject, out _state);

			RefreshFull(user, sceneObject);
			RefreshObject(sceneObject);

			_wereInProgress = false;
			// For example, an object at max level with NextLevel 0 gives false without looking up
			// level info.
			_notImmidiateConstruction = sceneObject.NextLevel > 0 &&
				sceneObject.Type.SaleableInfo.GetLevelInfo<SaleableLevelInfo>(sceneObject.NextLevel).ConstructionSeconds != 0;

			RefreshAnimation(sceneObject);

			// Shown when a further level exists, or when a building is under construction or
			// broken.
			UpgradeControllVisibility.Set(sceneObject.NextLevel > 0 || (sceneObject.BuildingInfo != null && (sceneObject.ConstructionInfo.IsInProgress || sceneObject.BuildingInfo.Broken)));

			// A broken building counts as unlocked once under one second of repair time remains,
			// or when no time is known. Otherwise it needs no missing objects and no visible
			// progress bar.
			if (_isBroken)
			{
				var left = sceneObject.ConstructionInfo.LeftTime;
				if (left != null)
				{
					IsUnlocked.Set(left.Value.TotalSeconds < 1);
				}
				else
				{
					IsUnlocked.Set(true);
				}
			}
			else
			{
				IsUnlocked.Set(sceneObject.Buyable.MissingObjects == null && !ProgressVisibility.Value);
			}
		}

		protected override void RefreshOnNormalized(UserReadContext user)
		{
			// In construct mode without an object, periodic refresh is stopped.
			if (_isConstructGoing)
			{
				Subscriber.DisableOnNormalized();
				return;
			}
			var sceneObject = _soFinder.GetCorrespondingObject(user);
			if (sceneObject == null)
			{
				Subscriber.Unsubscribe();
				return;
			}
			ConstructionHelper.RefreshState(user, sceneObject, out _state);
			RefreshFull(user, sceneObject);
			// With no construction activity left, only the periodic refresh toggle is updated.
			// Otherwise the countdown, boost data and animation are refreshed.
			if (!sceneObject.ConstructionInfo.IsStartingProgress &&
			    !sceneObject.ConstructionInfo.IsInProgress &&
			    sceneObject.ConstructionInfo.LeftTime == null)
			{
				RefreshObject(sceneObject);
				return;
			}
			RefreshSimple(sceneObject, user);
			RefreshAnimation(sceneObject);
		}
		#endregion

		#region private

		private void RefreshObject(SceneObject sceneObject)
		{
			if (sceneObject.InProgress)
			{
				Subscriber.EnableOnNormalized();
			}
			else
			{
				Subscriber.DisableOnNormalized();
			}
		}

		private void RefreshFull(UserReadContext user, SceneObject sceneObject)
		{
			_isBroken = sceneObject.BuildingInfo != null && sceneObject.BuildingInfo.Broken;
			_isBuilding = sceneObject.Type.IsBuilding;
			var instantFinish = sceneObject.ConstructionInfo.InstantFinish;

			// Idle hides only the progress bar, so boost and cancel visibility keep their previous
			// values.
			switch (_state)
			{
				case ConstructionHelper.State.Idle:
					ProgressVisibility.Set(false);
					break;
				case ConstructionHelper.State.InProgressCancelable:
					ProgressVisibility.Set(_notImmidiateConstruction && !instantFinish);
					BoostVisability.Set(true);
					CancelVisibility.Set(true);
					break;
				case ConstructionHelper.State.InProgressNonCancelable:
					ProgressVisibility.Set(_notImmidiateConstruction && !instantFinish);
					BoostVisability.Set(true);
					CancelVisibility.Set(false);
					break;
				case ConstructionHelper.State.InProgressNonCancelableNonBoostable:
					ProgressVisibility.Set((_notImmidiateConstruction && !instantFinish) || _isBroken);
					BoostVisability.Set(false);
					CancelVisibility.Set(false);
					break;
			}

			// For example, at level 3 of max 5 with nothing in progress the button shows. At level
			// 5 of 5 it shows only if broken.
			ActionButtonVisibility.Set(!ProgressVisibility.Value && !sceneObject.ConstructionInfo.IsInProgress &&
			                           (_isBroken || sceneObject.Level < sceneObject.MaxLevel));
			// Instant build is hidden for broken objects, the extractor rig, and defensive or
			// decor types.
			InstantBuildVisibility.Set(!_isBroken && sceneObject.TypeId != BuildingTypeId.BuildingIdExtractorRig &&
									  !sceneObject.Type.BuildingInfo.IsDefensive && !sceneObject.Type.BuildingInfo.IsDecor);

			// Idle state sets the caption directly. Any other state goes through RefreshSimple,
			// which sets the caption only while a countdown is shown.
			if (_state == ConstructionHelper.State.Idle)
			{
				UpdateActionButtonText(user, sceneObject);
			}
			else
			{
				RefreshSimple(sceneObject, user);
			}
		}

		private void RefreshSimple(SceneObject sceneObject, UserReadContext user)
		{
			if (_state != ConstructionHelper.State.Idle)
			{
				if (sceneObject.ConstructionInfo.IsStartingProgress)
				{
					// This text is overwritten below whenever a countdown longer than one second
					// is available.
					DurationText.SetLocalizedValue("forms-buildingInfo-upgradeControl-buildingWasStarted");
				}

				TimeSpan? left = sceneObject.ConstructionInfo.LeftTime;
				// Abs means an overrun of 2 seconds still shows. With 0.6 seconds left the text
				// hides and the boost price is not recomputed.
				var durationTextVisible = left != null && Math.Abs(left.Value.TotalSeconds) > 1;
				DurationTextVisibility.Set(durationTextVisible);

				if (!durationTextVisible)
					return;

				DurationText.Set(DateFormatHelper.GetDateTimeString(left.Value, DateFormatModes.Full, false, false, false));

				UpdateActionButtonText(user, sceneObject);

				if (_state == ConstructionHelper.State.InProgressNonCancelableNonBoostable)
				{
					return;
				}
				// A null price leaves the previous boost properties unchanged.
				_boostCost = user.Shop.GetInstantObjectBoostPrice(sceneObject);
				if (_boostCost == null)
				{
					return;
				}
				// The int cast truncates, so for example a price of 0.4 counts as free, and "F0"
				// rounds it for display.
				FreeBoost.Set((int)_boostCost.GoldMoney == 0);
				BoostCost.Set(_boostCost.GoldMoney.ToString("F0"));
				// A paid boost is forced when the user holds no TimeBoost item.
				ForceBoost.Set(!user.Items.HasItem(ItemKindId.TimeBoost) && !FreeBoost.Value);
				IsEnoughRes.Set(true);
			}
		}

		/// <summary>
		/// Checks in priority order: broken, being upgraded, technology, robot replacement. Every
		/// remaining case ends with the build caption.
		/// </summary>
		private void UpdateActionButtonText(UserReadContext user, SceneObject sceneObject)
		{
			if (_isBroken)
			{
				ActionButtonText.SetLocalizedValue("controls-common-upgrade-upgradeButtonControl_doRepair");
				return;
			}
			if (ConstructionHelper.IsNowBeingUpgraded(sceneObject, user))
			{
				ActionButtonText.SetLocalizedValue("controls-common-upgrade-upgradeButtonControl_doUpGrade");
				return;
			}
			if (sceneObject.Type.IsTechnology)
			{
				ActionButtonText.SetLocalizedValue("form-formTechnologyInfo_learn");
				return;
			}
			if (_soRobotFinder.GetCorrespondingObject(user) != null)
			{
				ActionButtonText.SetLocalizedValue("forms-buildingInfo-construction-replace");
				return;
			}
			if (sceneObject.TypeId == BuildingTypeId.BuildingIdExtractorRig)
			{
				ActionButtonText.SetLocalizedValue("forms-formBuildingShop_buildingItemRenderer_build");
				return;
			}
			var kind = sceneObject.Type.BuildingInfo.DefensiveKind;
			if (kind != null)
			{
				switch (kind.Value)
				{
					case DefensiveKind.Robot:
						ActionButtonText.SetLocalizedValue("forms-formBuildingShop_buildingItemRenderer_build");
						return;
					default:
						ActionButtonText.SetLocalizedValue("forms-formBuildingShop_buildingItemRenderer_build");
						return;
				}
			}
			ActionButtonText.SetLocalizedValue("forms-formBuildingShop_buildingItemRenderer_build");
		}

		public void OnInstantActionClick()
		{
			OnActionButton(true);
		}

		public void OnActionClick()
		{
			OnActionButton();
		}

		private void OnActionButton(bool isInstant = false)
		{
			var sceneObject = _soFinder.GetCorrespondingObject();
			if (sceneObject == null)
				return;

			var context = Model.Base.AppModel.ResidentUserContext;
			// An active resident context is cleared and the sector reloaded before the action
			// runs.
			if (context != null && context.IsResident)
			{
				Model.Base.AppModel.ResidentUserContext = null;
				AppViewModel.SceneManager.ReloadSector();
			}

			DoActionWithObject(sceneObject, isInstant);
		}

		/// <summary>
		/// Needs a slot. When the command starts, the context switches to upgrade mode for the
		/// bought object and raises the event. On success the slot is cleared.
		/// </summary>
		private void CallBuyCmd()
		{
			if (!_slotId.HasValue)
			{
				return;
			}
			new BuyBuildingCmd(_typeToBuild, _slotId.Value)
				.IfStarting(c =>
					{
						var cmd = (BuyBuildingCmd) c;
						using (var user = AppModel.ReadUserOrUseCurrent())
						{
							var so = cmd.Request.Value.SceneObject;
							SetSceneObjectForUpgrade(so);
							if (OnSceneObjectConstructionStarted != null)
							{
								OnSceneObjectConstructionStarted(user, so);
							}
						}
					})
				.IfOk(cmd => { _slotId = null; }).Execute();
		}

		public void OnCancelClick()
		{
			// Cancel is ignored in construct mode, for non-buildings, and while a boost is being
			// processed.
			if (_isConstructGoing || !_isBuilding || _isBoostProcessInProgress)
			{
				return;
			}
			new CancelBuyCmd(_soFinder.GetCorrespondingObject())
				.IfOk(cmd =>
					{
						using (var user = AppModel.ReadUserOrUseCurrent())
						{
							var so = _soFinder.GetCorrespondingObject(user);
							// Level 0 after cancelling means the object was never built, so the
							// context returns to construct mode for the same type and slot and
							// keeps the robot object.
							if (so != null && so.ConstructionInfo.Level == 0)
							{
								SetSceneObjectForContruct(so.Type, so.GraphicsInfo.SlotId, _soRobotFinder.GetCorrespondingObject(user));
							}
						}
						AppViewModel.Forms.Close();
					})
				.Execute();
		}

		public void OnBoostClick()
		{
			if (!_isBuilding || _isBoostProcessInProgress)
			{
				return;
			}
			// Relies on the property's conversion to bool. A free boost is bought directly, while
			// a paid one opens the boost popup.
			if (FreeBoost)
			{
				_isBoostProcessInProgress = true;
				new BuyBoostTdrCmd(BoostTypeId.InstantBuilding, _soFinder.GetCorrespondingObject())
					.IfCancelledOrError(cmd => _isBoostProcessInProgress = false)
					.IfFinished(cmd => _isBoostProcessInProgress = false)
					.Execute();
			}
			else
			{
				AppViewModel.OverlayForms.Open(PopupType.BoostPopup, new BoostContext.State(_soFinder.GetCorrespondingObject()));
			}
		}

		/// <summary>
		/// Passed as the close callback to the worker popup, so the action is retried without
		/// instant build.
		/// </summary>
		public void OnBuyWorkerPopupClosed(SceneObject constructingObject)
		{
			DoActionWithObject(constructingObject);
		}

		#endregion

		#region helpers

		/// <summary>
		/// InstantUpgrade and BaseUpgrade are passed as callbacks to
		/// ConstructionHelper.CheckConstructionAvailability.
		/// </summary>
		private void InstantUpgrade(Resources missingResources = null, Resources resourcesPrice = null)
		{
			Upgrade(missingResources, resourcesPrice, true);
		}

		private void BaseUpgrade(Resources missingResources = null, Resources resourcesPrice = null)
		{
			Upgrade(missingResources, resourcesPrice, false);
		}

		/// <summary>
		/// Repair comes before everything else. Non-buildings are ignored. Construct mode builds on
		/// the main sector. A robot object is replaced with the _typeToBuild type. Anything else is
		/// a plain upgrade.
		/// </summary>
		private void Upgrade(Resources missingResources = null, Resources resourcesPrice = null, bool isInstantBuy = false)
		{
			if (_isBroken)
			{
				new RepairBuildingCmd(_soFinder.GetCorrespondingObject()).Execute();
				return;
			}

			if (!_isBuilding)
			{
				return;
			}

			if (_isConstructGoing)
			{
				if (_typeToBuild == null || !_slotId.HasValue)
				{
					// Construct mode needs both a type and a slot.
					throw new InvalidOperationException("Cannot construct building: missing arguments");
				}

				AppViewModel.SceneManager.MainSceneContext.Sector.CreateNewBuilding(_typeToBuild.Id, isInstantBuy);
				AppViewModel.Forms.Close();
				return;
			}

			var soRef = _soFinder.GetCorrespondingObject();
			int? typeId = null;

			var robot = _soRobotFinder.GetCorrespondingObject();
			if (robot != null)
			{
				soRef = robot;
				// The robot object and _typeToBuild are both set only through
				// SetSceneObjectForContruct, so _typeToBuild is non-null here.
				typeId = _typeToBuild.Id;
			}

			if (typeId == null)
			{
				new UpgradeBuildingCmd(soRef, missingResources, resourcesPrice, isInstantBuy)
					.IfOk(cmd =>
					{
						AppViewModel.SceneManager.MainSceneContext.Sector.BuildingUpgradedProcess((UpgradeBuildingCmd)cmd, false);
					}).Execute();
			}
			else
			{
				new UpgradeRobotCmd(soRef, typeId.Value)
					.IfOk(cmd =>
					{
						// The info form is reopened for the replaced object, and the form below it
						// is removed.
						AppViewModel.Forms.Open(FormType.BuildingInfoForm, new BuildingInfoContext.State(soRef));
						AppViewModel.Forms.RemovePrevious();
					}).Execute();
			}
		}

		private void DoActionWithObject(SceneObject so, bool isInstantBuild = false)
		{
			// Objects already under construction get no new action.
			if (so == null || so.ConstructionInfo.IsInProgress)
			{
				return;
			}
			_slotId = 0;
			// When the worker limit is reached, a non-instant action opens the buy-worker popup,
			// which calls back into OnBuyWorkerPopupClosed.
			if (so.Buyable.Status == BuyableStatus.ObjectBuyAtOneTimeLimitReached && !isInstantBuild)
			{
				AppViewModel.OverlayForms.Open(PopupType.BuyWorkerPopup, new BuyWorkerPopupContext.State(so, OnBuyWorkerPopupClosed, true));
				return;
			}

			if (isInstantBuild)
			{
				// Broken objects skip the availability check. A failed check returns here, and the
				// check receives InstantUpgrade as its callback.
				if (!_isBroken &&
					!ConstructionHelper.CheckConstructionAvailability(so, InstantUpgrade, true))
				{
					return;
				}

				Resources instantPrice;
				using (var user = Model.Base.AppModel.ReadUser())
				{
					instantPrice = user.Shop.GetInstantPrice(so.Type, so.NextLevel);
				}

				// A price at or above the static threshold needs confirmation, and Upgrade runs
				// only on Ok. Below it, the method falls through to the instant upgrade at the
				// end.
				if (instantPrice.GoldMoney >= StaticData.Current.CrystalsToShowInstantUpgradeAlert)
				{
					var buttons = new[]
					{
						new ButtonContext.AlertButtonData
						{
							Type = DialogResult.Ok,
							ColorType = ButtonContext.ButtonColorType.Crystal,
							ButtonCaption = Localizer.Instance.Localize("global-app_ok"),
							GoldMoney = instantPrice.GoldMoney
						},
						new ButtonContext.AlertButtonData {Type = DialogResult.Cancel}
					};
					AppViewModel.Dialogs.OpenMessageBox(
						Localizer.Instance.Localize("popups-upgrade-confirmInstantUpgrade_message"),
						buttons,
						result =>
						{
							if (result == DialogResult.Ok)
							{
								Upgrade(null, null, true);
							}
						});
					return;
				}
			}
			else
			{
				// Construct mode skips the availability check and builds at once.
				if (!_isBroken && _isBuilding && _isConstructGoing)
				{
					Upgrade();
					return;
				}
				if (!_isBroken &&
					!ConstructionHelper.CheckConstructionAvailability(so, BaseUpgrade, false))
				{
					return;
				}
			}

			Upgrade(null, null, isInstantBuild);
		}

		private void RefreshAnimation(SceneObject sceneObject)
		{
			// The progress bar shows only while in progress, and only for a timed, non-instant
			// construction or a repair.
			ProgressVisibility.Set(sceneObject.InProgress && ((_notImmidiateConstruction && !sceneObject.ConstructionInfo.InstantFinish) || _isBroken));
			if (_wereInProgress == sceneObject.InProgress)
			{
				return;
			}

			int? progress = sceneObject.ConstructionInfo.Progress;
			if (progress != null)
			{
				// Progress is a percentage, so for example 45 becomes 0.45.
				WorkProgress.Set(progress.Value / 100f);
			}

			TimeSpan? left = sceneObject.ConstructionInfo.LeftTime;
			if (left != null)
			{
				ConstructionLeftSeconds.Set((float)left.Value.TotalSeconds);
			}

			_wereInProgress = sceneObject.InProgress;
		}
		#endregion

	}
}
