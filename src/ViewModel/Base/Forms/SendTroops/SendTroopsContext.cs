/*
 * Runs the form where the user picks troops from sector, bunker and hero squad and sends them on
 * an order, or hands the picked squad back to a caller. The form is opened with a State, and the
 * mode configurator it holds (set by the caller or chosen from the order id) decides what the form
 * shows and which unit events it listens to. On Refresh, the form pushes the state into the header
 * and troop-list child contexts. It then recomputes the three kind filters and applies any
 * preselected kind. The send button checks the selection against the order's rules, then issues a
 * UnitSendCmd, shares troop info with an alliance request, or runs the squad callback. A
 * successful send clears the selection and returns to the previous form.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Assets.Model.Base;
using Assets.Model.Base.Common.Localization;
using Assets.Model.Base.Common.Misc;
using Assets.Model.Base.Gameplay;
using Assets.Model.Base.Gameplay.Alliances.Commands;
using Assets.Model.Base.Gameplay.Common.SceneObjectTypes.Info;
using Assets.Model.Base.Gameplay.Hero.Data;
using Assets.Model.Base.Gameplay.Troops;
using Assets.Model.Base.Gameplay.Units;
using Assets.Model.Base.Gameplay.Units.Payloads;
using Assets.Model.Base.Network.GameServer;
using Assets.ViewModel.Base.Common.Contextes;
using Assets.ViewModel.Base.Common.Contextes.Core;
using Assets.ViewModel.Base.Forms.TroopsInfo.TroopsClassification;
using Assets.ViewModel.Base.Popups;

namespace Assets.ViewModel.Base.Forms.SendTroops
{
	public class SendTroopsContext : FormContext<SendTroopsContext.State>
	{
		/// <summary>
		/// Parameters set by whoever opens the form; the form also writes back into it
		/// (ModeConfigurator, RefreshState) so a later refresh sees those changes.
		/// </summary>
		public class State
		{
			/// <summary>
			/// Read when the State object is built, so a State created before a user switch keeps
			/// the earlier id.
			/// </summary>
			public long OwnerId = AppModel.UserId;

			public long TargetId;

			public BaseSTModeConfigurator ModeConfigurator;

			public TroopsOrderId OrderId;

			public MapObjectTypeId MapObjectType;

			public long? RequestId;

			public TroopsFilterCategories FilterCategory = TroopsFilterCategories.ThisUserAll;

			/// <summary>
			/// Passed to the troop list as RefreshSelection; true on first show, cleared at the end
			/// of every Refresh and set again by OnBackClick only when no squad was formed earlier.
			/// </summary>
			public bool RefreshState = true;

			public TroopsKindId SelectTroops = TroopsKindId.All;

			public string TitleKey;

			public BattleResult.HeroBattleInfo BattleResultHeroInfo;

			/// <summary>
			/// Squad troops already chosen in an earlier visit; they are passed to the troop list
			/// as the selected squad troops, and OnEnabled uses them to decide how Back behaves.
			/// </summary>
			public Dictionary<int, long> SquadSectorTroops;

			public Dictionary<int, long> SquadBunkerTroops;

			public Dictionary<int, long> OccupiedSectorTroops;

			public Dictionary<int, long> OccupiedBunkerTroops;

			/// <summary>
			/// Gets the chosen sector and bunker troops in SquadCreation mode; Refresh throws if it
			/// is missing in that mode.
			/// </summary>
			public Action<Dictionary<int, long>, Dictionary<int, long>> SquadFillingFinishedCallback;
		}

		/// <summary>
		/// Its implicit values 0, 1 and 2 line up with the raw ints stored in the three filter
		/// properties: unchecked, checked, and no troops of that kind.
		/// </summary>
		private enum FilterState
		{
			Normal,
			Selected,
			Locked
		}

		/// <summary>
		/// Set on enable; when true, Back reverts hero squad edits instead of resetting selections.
		/// </summary>
		private bool _hasPreviouslyFormedHeroSquad;

		public readonly TroopsInfoHeaderContext Header = new TroopsInfoHeaderContext();

		public readonly TroopsContextTdr TroopsInfo = new TroopsContextTdr();

		public readonly BoolProperty CheckButtonsVisible = new BoolProperty();

		/// <summary>
		/// Holds 0, 1 or 2 as described for FilterState; 2 blocks any toggle until SetFilters runs
		/// again.
		/// </summary>
		public readonly IntProperty AttackFilter = new IntProperty();

		public readonly IntProperty DefenseFilter = new IntProperty();

		public readonly IntProperty ReconFilter = new IntProperty();

		/// <summary>
		/// Raw numeric order id, while OrderIdIndex is the index UnitHelper maps from the order id
		/// and mode type.
		/// </summary>
		public readonly IntProperty TroopsOrderIdIndex = new IntProperty();

		public readonly IntProperty OrderIdIndex = new IntProperty();

		public readonly StringProperty ButtonText = new StringProperty();

		public readonly BoolProperty ButtonIsHidden = new BoolProperty();

		public readonly BoolProperty IsTroopsSelected = new BoolProperty();

		public readonly BoolProperty IsSliderHiden = new BoolProperty();

		protected override void Initialize(UserReadContext user)
		{
			CheckForCurrentStateExistence();
			CanGoBack.Set(true);
			// Both callbacks recompute IsTroopsSelected; only the manual one also unchecks the
			// matching filter.
			TroopsInfo.OnSelectionChanged = Update;
			TroopsInfo.OnSelectionChangedManually = SelectionChangedManually;
		}

		protected override void Subscribe(UserReadContext user)
		{
			// Must run before anything reads ModeConfigurator; Refresh and the send paths
			// dereference it without a null check.
			CheckModeConfigurator();
			if (CurrentState.ModeConfigurator.NeedToSubscribeSTFormOnUnitsUpdates())
			{
				Subscriber.Enable(user.Hero.StatusChanged);
				Subscriber.Enable<Unit>(user.Units.OnUnitAdded);
				Subscriber.Enable<Unit>(user.Units.OnUnitRemoved);
				Subscriber.Enable<Unit>(user.Units.OnUnitStateChanged);
				Subscriber.Enable<Troops>(user.Troops.OnTroopsChanged);
			}
		}

		private void SetInitialValues(UserReadContext user)
		{
			CheckButtonsVisible.Set(CurrentState.ModeConfigurator.IsCheckFiltersVisible());
			OrderIdIndex.Set((int)UnitHelper.GetOrderIdIndex(CurrentState.OrderId, CurrentState.ModeConfigurator.GetModeType));
			TroopsOrderIdIndex.Set((int)CurrentState.OrderId);
			TitleText.SetLocalizedValue(CurrentState.TitleKey ?? SendTroopsHelper.GetOrderTitle(CurrentState.OrderId, CurrentState.MapObjectType, CurrentState.ModeConfigurator.GetModeType));
			ButtonText.SetLocalizedValue(SendTroopsHelper.GetSendButtonText(CurrentState.OrderId, CurrentState.MapObjectType, CurrentState.ModeConfigurator.GetModeType));
			ButtonIsHidden.Set(CurrentState.ModeConfigurator.IsActionButtonHidden());
			IsSliderHiden.Set(CurrentState.ModeConfigurator.IsSliderHidden());
			// Hero squad review orders pass no map object type to the header, so it is not
			// described as a target object.
			MapObjectTypeId? mapObjectType = ((CurrentState.OrderId != TroopsOrderId.BattleReportHeroSquadReview && CurrentState.OrderId != TroopsOrderId.HeroSquadReview) ? new MapObjectTypeId?(CurrentState.MapObjectType) : default(MapObjectTypeId?));
			bool isHeroSquadCreation = CurrentState.ModeConfigurator != null && CurrentState.ModeConfigurator.GetModeType == BaseSTModeConfigurator.ModeType.SquadCreation;
			Header.Set(user, new TroopsInfoHeaderContext.Params
			{
				TargetId = CurrentState.TargetId,
				OwnerId = CurrentState.OwnerId,
				MapObjType = mapObjectType,
				OrderId = CurrentState.OrderId,
				IsHeroSquadCreation = isHeroSquadCreation
			});
			TroopsInfo.Set(user, new TroopsContextTdr.InitialState
			{
				OwnerId = CurrentState.OwnerId,
				TargetId = CurrentState.TargetId,
				MapObjectType = CurrentState.MapObjectType,
				ModeConfigurator = CurrentState.ModeConfigurator,
				TroopsOwnerId = CurrentState.OwnerId,
				OrderId = CurrentState.OrderId,
				RefreshSelection = CurrentState.RefreshState,
				FilterCategories = CurrentState.FilterCategory,
				RequestId = CurrentState.RequestId,
				SelectedSquadSectorTroops = CurrentState.SquadSectorTroops,
				SelectedSquadBunkerTroops = CurrentState.SquadBunkerTroops,
				OccupiedSectorTroops = CurrentState.OccupiedSectorTroops,
				OccupiedBunkerTroops = CurrentState.OccupiedBunkerTroops,
				BattleResultHeroInfo = CurrentState.BattleResultHeroInfo
			});
		}

		protected override void Refresh(UserReadContext user)
		{
			CheckForCurrentStateExistence();
			// SquadCreation can only hand its result back through the callback, so opening it
			// without one is treated as a caller error.
			if (CurrentState.ModeConfigurator.GetModeType == BaseSTModeConfigurator.ModeType.SquadCreation && CurrentState.SquadFillingFinishedCallback == null)
			{
				throw new InvalidOperationException("Squad creation state isn't possible without finishing callback");
			}
			// A dead hero, or one outside the sector, cannot take a squad, so the form closes
			// itself before drawing anything.
			if (CurrentState.ModeConfigurator.GetModeType == BaseSTModeConfigurator.ModeType.SquadCreation && (user.Hero.State == HeroState.Dead || user.Hero.State == HeroState.OutOfSector))
			{
				OnBackClick();
				return;
			}
			SetInitialValues(user);
			Update(user);
			// Runs after Update so the has-troops checks read the troop list just filled by
			// SetInitialValues; this also resets every enabled filter to unchecked.
			SetFilters();
			if (CurrentState.SelectTroops != TroopsKindId.All)
			{
				// Attacking maps to AttackFilter, Defensive to DefenseFilter, and any other
				// non-All kind to ReconFilter.
				IntProperty intProperty = ((CurrentState.SelectTroops == TroopsKindId.Attacking) ? AttackFilter : ((CurrentState.SelectTroops != TroopsKindId.Defensive) ? ReconFilter : DefenseFilter));
				// Skips a filter already checked, since CheckFilter would toggle it off; a locked
				// filter (2) is left alone by CheckFilter itself.
				if (intProperty.Value != 1)
				{
					CheckFilter(intProperty, CurrentState.SelectTroops);
				}
			}
			CurrentState.RefreshState = false;
		}

		protected override void OnEnabled()
		{
			CheckForCurrentStateExistence();
			// Captured on enable, so the Back decision reflects the squad the form was opened
			// with, not edits made while open.
			_hasPreviouslyFormedHeroSquad = CurrentState.SquadSectorTroops.AotAny() || CurrentState.SquadBunkerTroops.AotAny();
		}

		private void SetFilters()
		{
			// A kind with no troops is locked at 2; otherwise the filter starts unchecked at 0
			// even if troops of that kind are selected.
			if (!TroopsInfo.HasAttackTroops())
			{
				AttackFilter.Set(2);
			}
			else
			{
				AttackFilter.Set(0);
			}
			if (!TroopsInfo.HasDefenseTroops())
			{
				DefenseFilter.Set(2);
			}
			else
			{
				DefenseFilter.Set(0);
			}
			if (!TroopsInfo.HasReconTroops())
			{
				ReconFilter.Set(2);
			}
			else
			{
				ReconFilter.Set(0);
			}
		}

		private void Update(UserReadContext user)
		{
			TroopsInfo.Update(user);
			// The send button counts as having a selection if any sector troop, bunker troop or
			// hero squad entry is selected.
			IsTroopsSelected.Set(TroopsInfo.BunkerTroops.GetSelectedTroops().AotAny() || TroopsInfo.SectorTroops.GetSelectedTroops().AotAny() || TroopsInfo.HeroStateBlock.HasAnySelection());
		}

		private void SelectionChangedManually(TroopsKindId kindId)
		{
			// A hand edit of one kind means the filter no longer stands for select-all of that
			// kind, so it drops back to unchecked unless locked.
			MakeFilterUnchecked(kindId);
			using UserReadContext user = AppModel.ReadUserOrUseCurrent();
			Update(user);
		}

		private void MakeFilterUnchecked(TroopsKindId kindId)
		{
			switch (kindId)
			{
			case TroopsKindId.Attacking:
				if (AttackFilter.Value != 2)
				{
					AttackFilter.Set(0);
				}
				break;
			case TroopsKindId.Defensive:
				if (DefenseFilter.Value != 2)
				{
					DefenseFilter.Set(0);
				}
				break;
			case TroopsKindId.Recon:
				if (ReconFilter.Value != 2)
				{
					ReconFilter.Set(0);
				}
				break;
			// All resets every filter that is not locked.
			case TroopsKindId.All:
				if (AttackFilter.Value != 2)
				{
					AttackFilter.Set(0);
				}
				if (DefenseFilter.Value != 2)
				{
					DefenseFilter.Set(0);
				}
				if (ReconFilter.Value != 2)
				{
					ReconFilter.Set(0);
				}
				break;
			}
		}

		private void SelectTroops(TroopsKindId troopsKindId)
		{
			TroopsInfo.SelectTroops(troopsKindId);
		}

		private void UnselectTroops(TroopsKindId troopsKindId)
		{
			TroopsInfo.UnselectTroops(troopsKindId);
		}

		private void SendTroopsCmd(bool shieldConfirmed = false)
		{
			// Hero squad bunker troops go in the command's release argument, apart from plain
			// bunker troops.
			Troops releaseTroops = new Troops
			{
				CountByType = TroopsInfo.HeroStateBlock.GetBunkerTroopsSummary()
			};
			Troops bunkerTroops = new Troops
			{
				CountByType = TroopsInfo.BunkerTroops.GetSelectedTroops()
			};
			TroopsPayload payload = new TroopsPayload
			{
				Troops = new Troops(),
				Order = CurrentState.OrderId
			};
			// Returning from the bunker sends bunker and released squad troops merged as the main
			// payload; nulling both keeps them out of the separate command arguments.
			if (CurrentState.ModeConfigurator.GetModeType == BaseSTModeConfigurator.ModeType.BunkerReturn && CurrentState.FilterCategory == TroopsFilterCategories.ThisUserInBunker)
			{
				payload.Troops = new Troops
				{
					CountByType = SendTroopsHelper.MergeTroops(bunkerTroops.CountByType, releaseTroops.CountByType)
				};
				releaseTroops = null;
				bunkerTroops = null;
			}
			else
			{
				// Without selected sector troops the payload keeps the empty Troops built above.
				Dictionary<int, long> sectorTroops = TroopsInfo.SectorTroops.GetSelectedTroops();
				if (sectorTroops.AotAny())
				{
					payload.Troops = new Troops
					{
						CountByType = sectorTroops
					};
				}
				Troops squadSectorTroops = new Troops
				{
					CountByType = TroopsInfo.HeroStateBlock.GetSectorTroopsSummary()
				};
				// A hero squad goes on the payload only when the hero block has sector troops in
				// it.
				if (squadSectorTroops.CountByType.AotAny())
				{
					payload.HeroSquad = new HeroSquad
					{
						Troops = squadSectorTroops
					};
				}
			}
			// Bunker and release troops are passed only when non-empty; otherwise the command gets
			// null for them.
			new UnitSendCmd(CurrentState.OwnerId, CurrentState.TargetId, null, payload, CurrentState.RequestId, CurrentState.MapObjectType, (bunkerTroops != null && bunkerTroops.CountByType.AotAny()) ? bunkerTroops : null, shieldConfirmed, null, (releaseTroops != null && releaseTroops.CountByType.AotAny()) ? releaseTroops : null).IfFinished(delegate
			{
			}).IfOk(delegate
			{
				// Clearing both selections before going back means a reopened form starts without
				// the sent troops picked.
				TroopsInfo.UnselectAll();
				TroopsInfo.HeroStateBlock.UnselectHero();
				AppViewModel.Forms.OpenPrevious();
			})
				.IfError(delegate(IGameCmd cmd)
				{
					// When the target is under a peace shield the command carries the confirm flag and
					// the user is asked to confirm; Yes re-enters this method, builds the payloads
					// again from the current selection and sends them past the shield.
					if (((UnitSendCmd)cmd).ConfirmTroopsSending)
					{
						AppViewModel.Dialogs.OpenMessageBox(Localizer.Instance.Localize("attackValidator_targetUserUnderPeaceShield_message"), DialogResult.Yes | DialogResult.No, true, delegate(DialogResult result)
						{
							if (result == DialogResult.Yes)
							{
								SendTroopsCmd(true);
							}
						}, null, true);
					}
					else
					{
						// Any other error marks the form dirty so it rebuilds from current data
						// instead of going back.
						MarkAsDirty();
					}
				})
				.Execute();
			// Runs after Execute on every call of this method, including the re-send after shield
			// confirmation.
			AppModel.Advertising.TryReportFirstAggressiveAction();
		}

		public virtual void OnSendTroopsClick()
		{
			if (!AppModel.IsActive || CurrentState == null)
			{
				return;
			}
			Troops troopsInSector = new Troops
			{
				CountByType = TroopsInfo.SectorTroops.GetSelectedTroops()
			};
			Troops troopsInBunker = new Troops
			{
				CountByType = TroopsInfo.BunkerTroops.GetSelectedTroops()
			};
			// SquadCreation sends nothing; it hands the raw sector and bunker selections to the
			// caller and returns.
			if (CurrentState.ModeConfigurator.GetModeType == BaseSTModeConfigurator.ModeType.SquadCreation)
			{
				if (CurrentState.SquadFillingFinishedCallback != null)
				{
					CurrentState.SquadFillingFinishedCallback(troopsInSector.CountByType, troopsInBunker.CountByType);
				}
				AppViewModel.Forms.OpenPrevious();
				return;
			}
			Troops squadTroopsInSector = new Troops
			{
				CountByType = TroopsInfo.HeroStateBlock.GetSectorTroopsSummary()
			};
			Troops squadTroopsInBunker = new Troops
			{
				CountByType = TroopsInfo.HeroStateBlock.GetBunkerTroopsSummary()
			};
			// Review creation only shares troop info with an alliance request; without a RequestId
			// the click does nothing, and empty groups are sent as null.
			if (CurrentState.FilterCategory == TroopsFilterCategories.TroopsReviewCreation)
			{
				Troops bunkerTroopsOrNull = (troopsInBunker.CountByType.AotAny() ? troopsInBunker : null);
				Troops sectorTroopsOrNull = (troopsInSector.CountByType.AotAny() ? troopsInSector : null);
				if (CurrentState.RequestId.HasValue)
				{
					new AllianceWallShareTroopsInfoCmd(CurrentState.RequestId.Value, bunkerTroopsOrNull, sectorTroopsOrNull).IfOk(delegate
					{
						OnBackClick();
					}).Execute();
				}
				return;
			}
			if (!IsTroopsSelected.Value)
			{
				return;
			}
			Troops selectedTroops = null;
			// Picks the troops the rules check: bunker-only uses the bunker selection (null if
			// empty). Ally and other-sector units use every troop in the sector list, not just
			// selected ones. Any other category sums all four groups, e.g. 5 sector plus 3 bunker
			// troops of one type give 8.
			switch (CurrentState.FilterCategory)
			{
			case TroopsFilterCategories.ThisUserInBunker:
				if (troopsInBunker.CountByType.AotAny())
				{
					selectedTroops = troopsInBunker;
				}
				break;
			case TroopsFilterCategories.AllyUnit:
			case TroopsFilterCategories.ThisUserInOtherSector:
			{
				Dictionary<int, long> allTroops = TroopsInfo.SectorTroops.GetAllTroops();
				if (allTroops.AotAny())
				{
					selectedTroops = new Troops
					{
						CountByType = allTroops
					};
				}
				break;
			}
			default:
				selectedTroops = new Troops();
				selectedTroops.AddTroops(troopsInSector);
				selectedTroops.AddTroops(squadTroopsInSector);
				selectedTroops.AddTroops(troopsInBunker);
				selectedTroops.AddTroops(squadTroopsInBunker);
				break;
			}
			bool canSend = false;
			using (UserReadContext user = AppModel.ReadUser())
			{
				// canSend starts false and is read right after this call, so a send happens only
				// if CheckAction runs its callback before returning and both its check and the
				// order rules pass.
				AppViewModel.UserInteractions.CheckAction(user, CurrentState.MapObjectType, CurrentState.TargetId, CurrentState.OrderId, delegate(bool result)
				{
					canSend = result;
					if (canSend && !IsTroopsUsingCorrectly(selectedTroops))
					{
						canSend = false;
					}
				}, selectedTroops);
			}
			if (canSend)
			{
				SendTroopsCmd();
			}
		}

		public void OnAttackCheck()
		{
			CheckFilter(AttackFilter, TroopsKindId.Attacking);
		}

		public void OnDefenseCheck()
		{
			CheckFilter(DefenseFilter, TroopsKindId.Defensive);
		}

		public void OnReconCheck()
		{
			CheckFilter(ReconFilter, TroopsKindId.Recon);
		}

		private void CheckFilter(IntProperty filter, TroopsKindId kindId)
		{
			// Toggles an enabled filter: 0 becomes 1 and selects every troop of the kind, 1
			// becomes 0 and unselects them.
			if (filter.Value != 2)
			{
				if (filter.Value == 0)
				{
					filter.Set(1);
					SelectTroops(kindId);
				}
				else
				{
					filter.Set(0);
					UnselectTroops(kindId);
				}
			}
		}

		public override void OnBackClick()
		{
			// With a squad formed earlier, the saved squad is restored and the next refresh keeps
			// selections; otherwise all selections reset and the next refresh rebuilds them.
			CurrentState.RefreshState = !_hasPreviouslyFormedHeroSquad;
			if (_hasPreviouslyFormedHeroSquad)
			{
				TroopsInfo.RevertHeroSquadSelectionChanges();
			}
			else
			{
				TroopsInfo.ResetSelections();
			}
			AppViewModel.Forms.OpenPreviousSync();
		}

		/// <summary>
		/// Applies per-order rules; ShowErrorPopUp blocks, while ShowAlertPopUp lets the user send
		/// anyway. Yes calls SendTroopsCmd directly, skipping any checks after that point. Orders
		/// not listed always pass.
		/// </summary>
		private bool IsTroopsUsingCorrectly(Troops selectedTroops)
		{
			switch (CurrentState.OrderId)
			{
			case TroopsOrderId.Robbery:
			case TroopsOrderId.Occupation:
				if (IsOnlyRecoonUnitSelected(selectedTroops))
				{
					ShowErrorPopUp(Localizer.Instance.Localize("forms-formChoseTroops_only_intelligence_cant"));
					return false;
				}
				// A wonder target needs a non-universal defensive unit and a non-universal
				// attacking unit; other targets only warn when defensive units are sent.
				if (Header.IsWonder)
				{
					if (!IsDefenceUnitSelected(selectedTroops))
					{
						ShowAlertPopUp(Localizer.Instance.Localize("popups-wonder_incorrectTroopsSend"));
						return false;
					}
					if (!IsAttackUnitSelected(selectedTroops))
					{
						ShowErrorPopUp(Localizer.Instance.Localize("model-logic-errorManager-unitUnableToSendDefOccupation"));
						return false;
					}
				}
				else if (IsDefenceUnitSelected(selectedTroops))
				{
					ShowAlertPopUp(Localizer.Instance.Localize("forms-formChoseTroops_def_not_useful"));
					return false;
				}
				break;
			case TroopsOrderId.Reinforcement:
				if (IsAttackUnitSelected(selectedTroops))
				{
					ShowAlertPopUp(Localizer.Instance.Localize("forms-formChoseTroops_off_not_useful"));
					return false;
				}
				break;
			case TroopsOrderId.Intelligence:
				if (!IsOnlyRecoonUnitSelected(selectedTroops))
				{
					ShowErrorPopUp(Localizer.Instance.Localize("forms-formChoseTroops_only_intelligence"));
					return false;
				}
				break;
			case TroopsOrderId.MissileStrike1:
			{
				if (IsShadowAndSimpleUnitsSelected(selectedTroops))
				{
					ShowAlertPopUp(Localizer.Instance.Localize("forms-formChoseTroops_shadowUnits_not_useful"));
					return false;
				}
				// The capacity limit counts units of all types together, e.g. 60 and 50 of two
				// types give 110, which fails a limit of 100.
				long unitsCount = selectedTroops.CountByType.Values.Sum((long l) => l);
				if (unitsCount > AppModel.Settings.Features.Unit.MaximumMissileStrikeCapacity)
				{
					ShowErrorPopUp(Localizer.Instance.Localize("model-logic-errorManager-missileStrikeSizeLimitReached"));
					return false;
				}
				break;
			}
			}
			return true;
		}

		private bool IsAttackUnitSelected(Troops selectedTroops)
		{
			if (selectedTroops == null)
			{
				return false;
			}
			Troops attackingTroops = selectedTroops.GetTroopsOfKind(TroopsKindId.Attacking);
			// Universal units alone do not count, so a group of only universal units reads as no
			// attacking unit.
			return !attackingTroops.IsEmpty && !ConsistOfUniversalUnits(attackingTroops);
		}

		private bool IsDefenceUnitSelected(Troops selectedTroops)
		{
			if (selectedTroops == null)
			{
				return false;
			}
			Troops troopsOfKind = selectedTroops.GetTroopsOfKind(TroopsKindId.Defensive);
			return !troopsOfKind.IsEmpty && !ConsistOfUniversalUnits(troopsOfKind);
		}

		private bool ConsistOfUniversalUnits(Troops troops)
		{
			// True when every type is HeroUnit1, CyborgUnit1 or in the inclusive UpgradeableUnit11
			// to UpgradeableUnit14 range; callers check IsEmpty first, since All returns true for
			// no entries.
			return troops.CountByType.All((KeyValuePair<int, long> cbt) => cbt.Key == (int)TroopsTypeId.HeroUnit1 || cbt.Key == (int)TroopsTypeId.CyborgUnit1 || (cbt.Key >= (int)TroopsTypeId.UpgradeableUnit11 && cbt.Key <= (int)TroopsTypeId.UpgradeableUnit14));
		}

		private bool IsReconUnitsSelected(Troops bunkerTroops)
		{
			return bunkerTroops != null && !bunkerTroops.GetTroopsOfKind(TroopsKindId.Recon).IsEmpty;
		}

		private bool IsOnlyRecoonUnitSelected(Troops bunkerTroops)
		{
			// Universal attacking or defensive units may sit beside recon units and still count as
			// recon only, because the two checks above ignore them.
			return !IsDefenceUnitSelected(bunkerTroops) && !IsAttackUnitSelected(bunkerTroops) && IsReconUnitsSelected(bunkerTroops);
		}

		/// <summary>
		/// True only when the troops mix at least one shadow type with at least one non-shadow
		/// type; all-shadow or all-other gives false.
		/// </summary>
		private bool IsShadowAndSimpleUnitsSelected(Troops bunkerTroops)
		{
			bool isMissileUnitsSelected = false;
			bool isOtherUnitsSelected = false;
			foreach (int id in bunkerTroops.CountByType.Keys.ToList())
			{
				if (((TroopsTypeId)id).IsShadowUnit())
				{
					isMissileUnitsSelected = true;
				}
				else
				{
					isOtherUnitsSelected = true;
				}
			}
			return isMissileUnitsSelected && isOtherUnitsSelected;
		}

		private void ShowAlertPopUp(string message, Func<Troops, bool> onOkAction = null, Troops selectedTroops = null)
		{
			AppViewModel.Dialogs.OpenMessageBox(message, DialogResult.Yes | DialogResult.No, true, delegate(DialogResult result)
			{
				// With no onOkAction and no troops passed, as in every call here, Yes simply
				// re-sends; with an onOkAction, Yes sends only if it returns true.
				if (result == DialogResult.Yes && ((onOkAction != null && onOkAction(selectedTroops)) || (onOkAction == null && selectedTroops == null)))
				{
					SendTroopsCmd();
				}
			}, null, true);
		}

		private void ShowErrorPopUp(string message)
		{
			// Offers only Ok and no callback, so the send stops here.
			AppViewModel.Dialogs.OpenMessageBox(message, DialogResult.Ok, false, null, null, false);
		}

		private void CheckForCurrentStateExistence()
		{
			if (CurrentState == null)
			{
				throw new InvalidOperationException("SendTroopsContext initialization failed: invalid CurrentState passed.");
			}
		}

		private void CheckModeConfigurator()
		{
			// A configurator given by the caller is kept; otherwise one is chosen from the order
			// id, with the forward configurator for any order not listed.
			if (CurrentState.ModeConfigurator != null)
			{
				return;
			}
			switch (CurrentState.OrderId)
			{
			case TroopsOrderId.Intelligence:
				CurrentState.ModeConfigurator = new IntelligenceModeConfigurator();
				break;
			case TroopsOrderId.Bunker:
				CurrentState.ModeConfigurator = new ToBunkerModeConfigurator();
				break;
			case TroopsOrderId.Return:
				CurrentState.ModeConfigurator = new ReturnModeConfigurator();
				break;
			case TroopsOrderId.TroopsReview:
				CurrentState.ModeConfigurator = new ReviewModeConfigurator();
				break;
			case TroopsOrderId.HeroSquadReview:
				CurrentState.ModeConfigurator = new HeroSquadReviewModeConfigurator();
				break;
			case TroopsOrderId.MissileStrike1:
				CurrentState.ModeConfigurator = new MissileModeConfigurator();
				break;
			case TroopsOrderId.BattleReportHeroSquadReview:
				CurrentState.ModeConfigurator = new BattleReportModeConfigurator();
				break;
			default:
				CurrentState.ModeConfigurator = new ForwardModeConfigurator();
				break;
			}
		}
	}
}
