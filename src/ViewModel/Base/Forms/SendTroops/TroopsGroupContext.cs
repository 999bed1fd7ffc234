/*
 * Holds the view state for one troop group of a send-troops form: three strategist cells and three
 * lists of regular troop cells, split by attack, defense and recon kind, plus a hero-squad
 * summary. Set must run before AddTroops, because the owner id it stores decides own or foreign
 * display. Each AddTroops call then routes one troop type to a strategist cell, to the hero
 * summary, or to a regular cell reused from a per-type cache. Selection methods write counts into
 * the cells, and GetSelectedTroops sums them back by type id. Selecting strategists marks the
 * cells they support, and each strategist's progress is recomputed from the selected cells merged
 * with additional troops.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Assets.Model.Base;
using Assets.Model.Base.Gameplay;
using Assets.Model.Base.Gameplay.Common.SceneObjectTypes;
using Assets.Model.Base.Gameplay.Common.SceneObjectTypes.Info;
using Assets.Model.Base.Gameplay.EntityEffects.Data;
using Assets.Model.Base.Gameplay.Hero;
using Assets.Model.Base.Gameplay.Hero.Data;
using Assets.Model.Base.Gameplay.Static;
using Assets.Model.Base.Gameplay.Troops;
using Assets.Model.Base.Gameplay.Units;
using Assets.Model.Base.Gameplay.Users.Notes;
using Assets.Model.Base.Common.Localization;
using Assets.ViewModel.Base.Common;
using Assets.ViewModel.Base.Common.Contextes;
using Assets.ViewModel.Base.Common.Contextes.Core;
using Assets.ViewModel.Base.Controls;
using Assets.ViewModel.Base.Forms.Hero;
using Assets.Views.Base.Forms;

namespace Assets.ViewModel.Base.Forms.SendTroops {
	/// <summary>
	/// Bindable properties are readonly and updated in place with Set, so views bound to them keep
	/// their subscriptions across refills. Each kind has one strategist cell and a collection of
	/// regular cells. A strategist cell takes part in totals and selection only while its
	/// IsStrategy is true.
	/// </summary>
	public class TroopsGroupContext : SimpleContext {
		#region Properties
		
		public readonly StringProperty TitleText = new StringProperty();
		public readonly IntProperty GroupId = new IntProperty();
		public readonly TroopCellContext AttackStrategist = new TroopCellContext();
		public readonly TroopCellContext DefenseStrategist = new TroopCellContext();
		public readonly TroopCellContext ReconStrategist = new TroopCellContext();
		public readonly Collection<TroopCellContext> AttackTroopCells = new Collection<TroopCellContext>();
		public readonly Collection<TroopCellContext> DefenseTroopCells = new Collection<TroopCellContext>();
		public readonly Collection<TroopCellContext> ReconTroopCells = new Collection<TroopCellContext>();


		public readonly BoolProperty AttackTroopsVisibility = new BoolProperty();
		public readonly BoolProperty DefenseTroopsVisibility = new BoolProperty();
		public readonly BoolProperty ReconTroopsVisibility = new BoolProperty();
		public readonly BoolProperty IsAttackStrategyGroup = new BoolProperty();
		public readonly BoolProperty IsDefenseStrategyGroup = new BoolProperty();
		public readonly BoolProperty IsReconStrategyGroup = new BoolProperty();

		public readonly IntProperty HeroesCount = new IntProperty();
		public readonly LongProperty HeroSquadsTotalAttack = new LongProperty();
		public readonly LongProperty HeroSquadsTotalDefense = new LongProperty();
		public readonly LongProperty NumUnitsInHeroSquads = new LongProperty();
		public readonly StringProperty HeroUrl = new StringProperty();
		public readonly IntProperty HeroLevel = new IntProperty();
		public readonly BoolProperty ShowHeroCaption = new BoolProperty();
		public readonly StringProperty HeroStateCaption = new StringProperty();
		public readonly BoolProperty IsLossesDisplay = new BoolProperty();
		public readonly BoolProperty IsHeroesOfEmitterReinforcements = new BoolProperty();

		/// <summary>
		/// Set by Set. AddTroops fills the hero summary only when this is zero or positive. It is
		/// also passed to power calculation and to hero-squad review.
		/// </summary>
		private long _ownerId;
		/// <summary>
		/// Stored only once a hero count above zero is known. The emitter reinforcement click uses
		/// its absolute value, so the sign is ignored there.
		/// </summary>
		private long _currentLocationId = 0;
		/// <summary>
		/// Set to count &gt; 0 by the single-strategist OnStrategSelected and cleared by
		/// ResetHighlight on every AddTroops. While true, the dictionary overload treats the group
		/// as selected without re-evaluating it.
		/// </summary>
		private bool _isAttackGroupHighlighted;
		private bool _isDefenseGroupHighlighted;
		private bool _isReconGroupHighlighted;
		/// <summary>
		/// Troops chosen outside this group, merged into every kind's strategist progress. It holds
		/// a private copy made in OnAdditionalTroopsSelected.
		/// </summary>
		private Dictionary<int, long> _additionalTroops = new Dictionary<int, long>();
		/// <summary>
		/// Kept only for OnShowHeroSquadUnitsClick, which passes it to the hero-squad review.
		/// </summary>
		private Dictionary<int, long> _heroSquadTroops;
		/// <summary>
		/// Chosen by whichever hero-squad setter ran last: the all-users emitter setter picks the
		/// reinforcement form, and the other setters pick the squad review.
		/// </summary>
		private Action _onShowHeroSquadClick;

		private TroopsOwnerType OwnerType
		{
			get
			{
				// Troops of another player and monster troops (negative owner ids) are both
				// foreign.
				return _ownerId == AppModel.UserId ? TroopsOwnerType.Own : TroopsOwnerType.Foreign;
			}
		}

		/// <summary>
		/// True when the attack strategist is active or any attack cell has the attacking kind. The
		/// recon and defense variants below follow the same rule.
		/// </summary>
		public bool HasAttackTroops { get { return AttackStrategist.IsStrategy.Value || AttackTroopCells.Any(c => c.TroopKind.Value == (int)TroopsKindId.Attacking); } }
		public bool HasDefenseTroops { get { return DefenseStrategist.IsStrategy.Value || DefenseTroopCells.Any(c=> c.TroopKind.Value == (int)TroopsKindId.Defensive); } }
		public bool HasReconTroops { get { return ReconStrategist.IsStrategy.Value || ReconTroopCells.Any(c=> c.TroopKind.Value == (int)TroopsKindId.Recon); } }
		
		public bool HasHeroes { get { return HeroesCount.Value > 0; } }

		/// <summary>
		/// Keyed by troop type, so a repeated AddTroops for the same type updates the existing cell
		/// instead of creating a second one.
		/// </summary>
		private readonly Dictionary<SceneObjectType, TroopCellContext> _troopsCellsCache = new Dictionary<SceneObjectType, TroopCellContext>();
		#endregion

		#region AddTroops

		/// <summary>
		/// Call before AddTroops, because OwnerType reads _ownerId while cells are being set. With
		/// the default 0, the owner counts as own only if AppModel.UserId is also 0.
		/// </summary>
		public void Set(TroopsGroupId groupId, long ownerId = 0)
		{
			_ownerId = ownerId;
			GroupId.Set((int)groupId);
			TitleText.SetLocalizedValue(SendTroopsHelper.GetTroopsGroupTitle(groupId));
		}

		/// <summary>
		/// Handles one troop type per call. Each call ends by refreshing the three visibility
		/// flags, so callers can add types one at a time.
		/// </summary>
		public void AddTroops(UserReadContext user, SceneObjectType sot, long totalCount, 
			bool isFocused, bool calculateStrategy, Action<TroopCellContext> onFocusCallback,
			Dictionary<int, long> selectedTroops = null,
			bool isLossesDisplay = false, 
			bool isFormedHeroSquad = false)
		{
			// Each add clears the strategy highlight flags, so the next OnStrategSelected
			// re-evaluates every group from scratch.
			ResetHighlight();
			IsLossesDisplay.Set(isLossesDisplay);

			long selectedCount = 0;
			if (selectedTroops != null)
			{
				// On a miss, TryGetValue writes 0, so a type missing from selectedTroops starts
				// unselected.
				selectedTroops.TryGetValue(sot.Id, out selectedCount);
			}
			// The selection is clamped to what exists and zeroed when computing strategy. For
			// example, selected 50 of 30 becomes 30, and becomes 0 if calculateStrategy is true.
			selectedCount = Math.Min(selectedCount, totalCount);
			selectedCount = calculateStrategy ? 0 : selectedCount;

			if (sot.IsStrategist)
			{
				AddStrategist(sot, totalCount, selectedCount, isFocused, calculateStrategy, onFocusCallback, selectedTroops, isFormedHeroSquad);
			}
			else if (sot.TroopsInfo.GroupId == TroopsGroupId.Hero)
			{
				// Hero types get no cell. Instead, the single-hero summary fields are filled,
				// except for negative owner ids.
				if (_ownerId >= 0)
				{
					SetSingleHeroData(user);
				}
			}
			else
			{
				AddRegularTroops(sot, totalCount, selectedCount, isFocused, onFocusCallback, isFormedHeroSquad);
			}

			UpdateTroopsVisibility();
		}

		private TroopCellContext GetCachedCell(SceneObjectType troopType)
		{
			TroopCellContext cell;
			_troopsCellsCache.TryGetValue(troopType, out cell);
			return cell;
		}

		/// <summary>
		/// Fills the strategist cell matching the type's kind and flags that group as a strategy
		/// group. A kind outside the three leaves strat null, so nothing is set and no progress is
		/// filled. Progress is seeded from the full selectedTroops dictionary only when
		/// calculateStrategy is true, since the per-cell selected count was zeroed in that case.
		/// </summary>
		private void AddStrategist(SceneObjectType troopType, long totalCount, long selectedCount, bool isFocused, bool calculateStrategy, Action<TroopCellContext> onFocusCallback,
			Dictionary<int, long> selectedTroops = null, bool isFormedHeroSquad = false)
		{
			TroopCellContext strat = null;
			switch (troopType.TroopsInfo.KindId)
			{
				case TroopsKindId.Attacking:
					AttackStrategist.Set(troopType, totalCount, selectedCount, isFocused, onFocusCallback, OwnerType, selectedTroops, IsLossesDisplay.Value, isFormedHeroSquad);
					IsAttackStrategyGroup.Set(true);
					strat = AttackStrategist;
					break;

				case TroopsKindId.Defensive:
					DefenseStrategist.Set(troopType, totalCount, selectedCount, isFocused, onFocusCallback, OwnerType, selectedTroops, IsLossesDisplay.Value, isFormedHeroSquad);
					IsDefenseStrategyGroup.Set(true);
					strat = DefenseStrategist;
					break;

				case TroopsKindId.Recon:
					ReconStrategist.Set(troopType, totalCount, selectedCount, isFocused, onFocusCallback, OwnerType, selectedTroops, IsLossesDisplay.Value, isFormedHeroSquad);
					IsReconStrategyGroup.Set(true);
					strat = ReconStrategist;
					break;
			}

			if (calculateStrategy && strat != null && selectedTroops != null)
			{
				strat.FillUpStrategyProgress(selectedTroops);
			}
		}

		/// <summary>
		/// Gets the cached cell or creates one, adds it to its kind's list only once, then
		/// refreshes its data. Wiring OnStrategyProgressChanged lets a change in this cell's
		/// selection recompute its group's strategist progress.
		/// </summary>
		private void AddRegularTroops(SceneObjectType troopType, long totalCount, long selectedCount, bool isFocused, Action<TroopCellContext> onFocusCallback, bool isFormedHeroSquad = false)
		{
			TroopCellContext cell = GetCachedCell(troopType) ?? CreateNewCachedTroopCell(troopType);
			switch (troopType.TroopsInfo.KindId)
			{
			case TroopsKindId.Attacking:
				AddCellIfHasNotExisted(AttackTroopCells, cell);
				break;

			case TroopsKindId.Defensive:
				AddCellIfHasNotExisted(DefenseTroopCells, cell);
				break;

			case TroopsKindId.Recon:
				AddCellIfHasNotExisted(ReconTroopCells, cell);
				break;
			}

			cell.Set(troopType, totalCount, selectedCount, isFocused, onFocusCallback, OwnerType, null, IsLossesDisplay.Value, isFormedHeroSquad);
			cell.OnStrategyProgressChanged = OnStrategyProgressChanged;
		}

		/// <summary>
		/// Linear scan by Type, so a list never holds two cells of the same troop type. The
		/// duplicate is left out of the list, not replaced.
		/// </summary>
		private void AddCellIfHasNotExisted(Collection<TroopCellContext> cells, TroopCellContext cellToAdd)
		{
			for (int i = 0; i < cells.Count; i++)
			{
				if (cells[i].Type == cellToAdd.Type)
				{
					return;
				}
			}

			cells.Add(cellToAdd);
		}

		private TroopCellContext CreateNewCachedTroopCell(SceneObjectType troopType)
		{
			// The assignment expression yields the new cell, so it is stored in the cache and
			// returned in one step.
			return _troopsCellsCache[troopType] = new TroopCellContext();
		}

		#endregion

		private void ResetHighlight()
		{
			_isAttackGroupHighlighted = false;
			_isDefenseGroupHighlighted = false;
			_isReconGroupHighlighted = false;
		}

		/// <summary>
		/// Returns total counts, not selected counts, for every regular cell and every active
		/// strategist, keyed by troop type id.
		/// </summary>
		public Dictionary<int, long> GetAllTroops()
		{
			var cells = new Collection<TroopCellContext>();
			cells.AddRange(AttackTroopCells);
			cells.AddRange(DefenseTroopCells);
			cells.AddRange(ReconTroopCells);
			if (AttackStrategist.IsStrategy.Value)
			{
				cells.Add(AttackStrategist);
			}
			if (DefenseStrategist.IsStrategy.Value)
			{
				cells.Add(DefenseStrategist);
			}
			if (ReconStrategist.IsStrategy.Value)
			{
				cells.Add(ReconStrategist);
			}

			return CellsToTroops(cells);
		}

		/// <summary>
		/// Marks the hero squads as reinforcements from all users at the location, and makes the
		/// squad button open the destroyed-heroes form. The flag and handler are set even if the
		/// common step returned early.
		/// </summary>
		public void SetEmitterGarrisonHeroesDataAllUsers(
			UserReadContext user,
			Dictionary<int, long> heroSquadTroops,
			long? locationId)
		{
			SetEmitterGarrisonHeroesDataCommon(user, heroSquadTroops, locationId);
			IsHeroesOfEmitterReinforcements.Set(true);
			_onShowHeroSquadClick = OnEmitterReinforcementSquadsClick;
		}

		/// <summary>
		/// For a single owner, the avatar is requested by owner id and the button opens the squad
		/// review with the given troops.
		/// </summary>
		public void SetEmitterGarrisonHeroesDataOneUser(
			UserReadContext user,
			Dictionary<int, long> heroSquadTroops,
			long? locationId)
		{
			SetEmitterGarrisonHeroesDataCommon(user, heroSquadTroops, locationId);
			IsHeroesOfEmitterReinforcements.Set(false);

			SetHeroAvatarData(_ownerId);

			_heroSquadTroops = heroSquadTroops;
			_onShowHeroSquadClick = OnShowHeroSquadUnitsClick;
		}

		/// <summary>
		/// Stops early without a location or without a HeroUnit1 entry. The hero count is that
		/// entry's value, and a zero count stops before the stats and location are stored. Example:
		/// {HeroUnit1: 2, other: 100} gives 2 heroes.
		/// </summary>
		private void SetEmitterGarrisonHeroesDataCommon(
			UserReadContext user,
			Dictionary<int, long> heroSquadTroops,
			long? locationId)
		{
			if (locationId == null) return;
			if (!heroSquadTroops.ContainsKey((int)TroopsTypeId.HeroUnit1)) return;

			long heroesCount = heroSquadTroops[(int)TroopsTypeId.HeroUnit1];
			HeroesCount.Set((int)heroesCount);
			if (HeroesCount.Value == 0) return;

			SetHeroSquadStats(user, heroSquadTroops);
			_currentLocationId = locationId.Value;
		}

		/// <summary>
		/// An empty or null squad leaves every field unchanged. Otherwise one hero is assumed. Own
		/// squads take the avatar from the local user, and foreign squads request it by owner id.
		/// </summary>
		public void SetMovingTroopsSquadData(UserReadContext user, Dictionary<int, long> heroSquadTroops)
		{
			if (heroSquadTroops == null || heroSquadTroops.Count == 0) return;
			HeroesCount.Set(1);

			if (OwnerType == TroopsOwnerType.Own)
			{
				SetHeroAvatarData(user);
			}
			else
			{
				SetHeroAvatarData(_ownerId);
			}

			SetHeroSquadStats(user, heroSquadTroops);

			_heroSquadTroops = heroSquadTroops;
			_onShowHeroSquadClick = OnShowHeroSquadUnitsClick;
		}

		/// <summary>
		/// The unit count excludes the heroes by subtracting HeroesCount from the summed counts.
		/// For example, {HeroUnit1: 1, A: 40, B: 10} gives 51 - 1 = 50. Power takes into account
		/// whether the reading user owns the squad.
		/// </summary>
		private void SetHeroSquadStats(UserReadContext user, Dictionary<int, long> heroSquadTroops)
		{
			NumUnitsInHeroSquads.Set(heroSquadTroops.Sum(kvp => kvp.Value) - HeroesCount.Value);

			var power = user.EntityEffects.CalculateTroopsPower(heroSquadTroops, _ownerId, user.Id == _ownerId);
			HeroSquadsTotalAttack.Set(power[TroopsKindId.Attacking]);
			HeroSquadsTotalDefense.Set(power[TroopsKindId.Defensive]);
		}

		/// <summary>
		/// A null info only turns the losses display off and leaves the other hero fields as they
		/// were.
		/// </summary>
		public void SetSingleHeroBattleInfo(BattleResult.HeroBattleInfo battleResultHeroInfo)
		{
			IsLossesDisplay.Set(battleResultHeroInfo != null);

			if (battleResultHeroInfo == null) return;
			HeroUrl.Set(HeroWrapperReadOnly.GetHeroSkinType(battleResultHeroInfo.HeroSkinTypeId).UrlSmall);
			HeroLevel.Set(battleResultHeroInfo.HeroLevel);
			HeroesCount.Set(1);
			HeroStateCaption.Set(Localizer.Instance.Localize("forms-BattleResultReport_squadLossesHeroCaption"));
		}

		private void SetSingleHeroData(UserReadContext user)
		{
			HeroesCount.Set(1);
			if (OwnerType == TroopsOwnerType.Own)
			{
				SetOwnSingleHeroData(user);
			}
			else
			{
				SetOtherSingleHeroData(_ownerId);
			}
		}

		/// <summary>
		/// The monster-interaction caption takes priority over the bunker caption. With neither,
		/// the caption is hidden and HeroStateCaption keeps its old text. Stat values are cast to
		/// long, which drops any fraction.
		/// </summary>
		private void SetOwnSingleHeroData(UserReadContext user)
		{
			SetHeroAvatarData(user);

			var caption = string.Empty;
			if (user.Hero.State == HeroState.OutOfSector && user.Units.IsHeroUnitInteractingMonster())
			{
				caption = "forms-troopsGroup_heroCantDieVsMonster";
			}
			else if (user.Hero.State == HeroState.InBunker)
			{
				caption = "forms-troopsGroup_heroInBunkerCaption";
			}

			ShowHeroCaption.Set(caption != string.Empty);
			if (ShowHeroCaption.Value)
			{
				HeroStateCaption.Set(Localizer.Instance.Localize(caption));
			}

			NumUnitsInHeroSquads.Set(0);
			HeroSquadsTotalAttack.Set((long)user.EntityEffects.GetHeroStat(EntityStatKindId.TroopsAttack).GetValue(true));
			HeroSquadsTotalDefense.Set((long)user.EntityEffects.GetHeroStat(EntityStatKindId.TroopsDefenseAvg).GetValue(true));
		}

		/// <summary>
		/// Shows a placeholder hero with zero stats until the note request calls the note overload
		/// below.
		/// </summary>
		private void SetOtherSingleHeroData(long userId)
		{
			SetDummyHeroAvatarData();

			NumUnitsInHeroSquads.Set(0);
			HeroSquadsTotalAttack.Set(0);
			HeroSquadsTotalDefense.Set(0);
			AppModel.UserNotes.Request(userId, SetOtherSingleHeroData, null);
		}

		/// <summary>
		/// When the note lacks skin or level data, SetHeroAvatarData returns early and HeroLevel
		/// stays at the placeholder's 1. Level L reads LevelInfos[L - 1], so level 1 reads index 0.
		/// </summary>
		private void SetOtherSingleHeroData(UserNote note)
		{
			SetHeroAvatarData(note);

			HeroesCount.Set(1);
			var lvlInfo = StaticData.GetObjectType((int)TroopsTypeId.HeroUnit1).TroopsInfo.LevelInfos[HeroLevel.Value - 1];
			HeroSquadsTotalAttack.Set(lvlInfo.AttackPoints);
			HeroSquadsTotalDefense.Set(lvlInfo.DefensePoints);
			HeroStateCaption.Set(Localizer.Instance.Localize("forms-BattleResultReport_squadLossesHeroCaption"));
		}

		private void SetHeroAvatarData(UserReadContext user)
		{
			HeroUrl.Set(user.Hero.GetHeroSkinType().UrlSmall);
			HeroLevel.Set(user.Hero.Level);
		}

		/// <summary>
		/// The placeholder is set first, so something is shown before the note arrives.
		/// </summary>
		private void SetHeroAvatarData(long userId)
		{
			SetDummyHeroAvatarData();
			AppModel.UserNotes.Request(userId, SetHeroAvatarData, null);
		}

		/// <summary>
		/// Updates only when both skin id and level are present. An unknown skin id keeps the
		/// current URL but still sets the level.
		/// </summary>
		private void SetHeroAvatarData(UserNote note)
		{
			if (note == null) return;
			if (!note.HeroSkinTypeId.HasValue || !note.HeroLevel.HasValue) return;

			var heroSkinType = StaticData.Current.HeroData.GetHeroSkinByTypeId(note.HeroSkinTypeId.Value);
			if (heroSkinType != null)
			{
				HeroUrl.Set(heroSkinType.UrlSmall);
			}
			HeroLevel.Set(note.HeroLevel ?? 1);
		}

		/// <summary>
		/// Uses the first hero skin in static data and level 1 as a neutral avatar.
		/// </summary>
		private void SetDummyHeroAvatarData()
		{
			var heroSkinType = StaticData.Current.HeroData.HeroSkins.FirstOrDefault();
			if (heroSkinType != null)
			{
				HeroUrl.Set(heroSkinType.UrlSmall);
			}
			HeroLevel.Set(1);
		}

		#region FocusedTroops

		/// <summary>
		/// The strategists are checked before regular cells, in attack, defense, recon order, and
		/// the first focused cell wins. Returns null when nothing is focused.
		/// </summary>
		public int? GetFocusedTypeId()
		{
			if (AttackStrategist.IsFocused.Value) return AttackStrategist.Type.Value;
			if (DefenseStrategist.IsFocused.Value) return DefenseStrategist.Type.Value;
			if (ReconStrategist.IsFocused.Value) return ReconStrategist.Type.Value;

			foreach (var cell in AttackTroopCells)
			{
				if (cell.IsFocused.Value)
				{
					return cell.Type.Value;
				}
			}

			foreach (var cell in DefenseTroopCells)
			{
				if (cell.IsFocused.Value)
				{
					return cell.Type.Value;
				}
			}

			foreach (var cell in ReconTroopCells)
			{
				if (cell.IsFocused.Value)
				{
					return cell.Type.Value;
				}
			}

			return null;
		}

		/// <summary>
		/// Strict mode only tries the requested kind. Otherwise attack falls back to defense then
		/// recon, and defense falls back to recon then attack. Recon never falls back, and other
		/// kinds return false.
		/// </summary>
		public bool FocusNearestCell(TroopsKindId kind, bool strict)
		{
			bool result = false;

			switch (kind)
			{
			case TroopsKindId.Attacking:
				result = FocusSomeCell(AttackStrategist, AttackTroopCells);
				if (!strict && !result)
				{
					result = FocusSomeCell(DefenseStrategist, DefenseTroopCells);
				}
				if (!strict && !result)
				{
					result = FocusSomeCell(ReconStrategist, ReconTroopCells);
				}
				break;

			case TroopsKindId.Defensive:
				result = FocusSomeCell(DefenseStrategist, DefenseTroopCells);
				if (!strict && !result)
				{
					result = FocusSomeCell(ReconStrategist, ReconTroopCells);
				}
				if (!strict && !result)
				{
					result = FocusSomeCell(AttackStrategist, AttackTroopCells);
				}
				break;

			case TroopsKindId.Recon:
				result = FocusSomeCell(ReconStrategist, ReconTroopCells);
				break;
			}

			return result;
		}

		/// <summary>
		/// Only the first regular cell is considered, and it is opened unless already focused. The
		/// strategist is used only when the list is empty and it is active. Returns whether a cell
		/// was chosen.
		/// </summary>
		private bool FocusSomeCell(TroopCellContext strategist, Collection<TroopCellContext> cells)
		{
			foreach (var cell in cells)
			{
				if (!cell.IsFocused.Value) cell.OnOpenCallback();
				return true;
			}

			if (strategist.IsStrategy.Value)
			{
				if (!strategist.IsFocused.Value) strategist.OnOpenCallback();
				return true;
			}

			return false;
		}

		#endregion FocusedTroops

		#region SelectTroops
		/// <summary>
		/// Selects everything in the chosen kind, strategist included. Kinds other than the three,
		/// such as All, are ignored here, unlike in UnselectTroops.
		/// </summary>
		public void SelectTroops(TroopsKindId kindId)
		{
			switch (kindId)
			{
			case TroopsKindId.Attacking:
				SelectTroops(AttackStrategist, AttackTroopCells);
				break;
			case TroopsKindId.Defensive:
				SelectTroops(DefenseStrategist, DefenseTroopCells);
				break;
			case TroopsKindId.Recon:
				SelectTroops(ReconStrategist, ReconTroopCells);
				break;
			}
		}

		public void UnselectTroops(TroopsKindId kindId)
		{
			switch (kindId)
			{
				case TroopsKindId.Attacking:
					UnselectTroops(AttackStrategist, AttackTroopCells);
					break;
				case TroopsKindId.Defensive:
					UnselectTroops(DefenseStrategist, DefenseTroopCells);
					break;
				case TroopsKindId.Recon:
					UnselectTroops(ReconStrategist, ReconTroopCells);
					break;
				case TroopsKindId.All:
					UnselectTroops(AttackStrategist, AttackTroopCells);
					UnselectTroops(DefenseStrategist, DefenseTroopCells);
					UnselectTroops(ReconStrategist, ReconTroopCells);
					break;
			}
		}

		/// <summary>
		/// Applies each entry's count to every cell of matching type in all three groups. Cells
		/// with no entry keep their current selection, and counts are cast to int.
		/// </summary>
		public void SelectTroops(Dictionary<int, long> troops)
		{
			SelectTroops(troops, AttackStrategist, AttackTroopCells);
			SelectTroops(troops, DefenseStrategist, DefenseTroopCells);
			SelectTroops(troops, ReconStrategist, ReconTroopCells);
		}

		private void SelectTroops(Dictionary<int, long> troops, TroopCellContext strategist, Collection<TroopCellContext> cells)
		{
			foreach (var troop in troops)
			{
				if (strategist.Type.Value == troop.Key)
				{
					strategist.SetSelectedCount((int)troop.Value);
				}

				for (int i = 0; i < cells.Count; i++)
				{
					if (cells[i].Type == troop.Key)
					{
						cells[i].SetSelectedCount((int)troop.Value);
					}
				}
			}
		}

		private void SelectTroops(TroopCellContext strategist, Collection<TroopCellContext> cells)
		{
			strategist.SelectAllTroops();
			foreach (var cell in cells)
			{
				cell.SelectAllTroops();
			}
		}

		private void UnselectTroops(TroopCellContext strategist, Collection<TroopCellContext> cells)
		{
			strategist.UnselectAllTroops();
			foreach (var cell in cells)
			{
				cell.UnselectAllTroops();
			}
		}

		#endregion SelectTroops

		#region GetSelectedTroops

		/// <summary>
		/// Strategists are included only while active. With strategsOnly, regular cells are
		/// skipped.
		/// </summary>
		public Dictionary<int, long> GetSelectedTroops(bool strategsOnly = false)
		{
			var cells = new List<TroopCellContext>();
			if (!strategsOnly)
			{
				cells.AddRange(AttackTroopCells);
				cells.AddRange(DefenseTroopCells);
				cells.AddRange(ReconTroopCells);
			}
			if (AttackStrategist.IsStrategy.Value)
			{
				cells.Add(AttackStrategist);
			}
			if (DefenseStrategist.IsStrategy.Value)
			{
				cells.Add(DefenseStrategist);
			}
			if (ReconStrategist.IsStrategy.Value)
			{
				cells.Add(ReconStrategist);
			}
			return GetSelectedTroops(cells);
		}

		/// <summary>
		/// Sums selected counts per type and leaves out zero counts, so the result never holds a
		/// zero entry. For example, two cells of type 5 with 3 and 4 selected give {5: 7}.
		/// </summary>
		public Dictionary<int, long> GetSelectedTroops(IEnumerable<TroopCellContext> cells)
		{
			var result = new Dictionary<int, long>();
			
			foreach (var cell in cells)
			{
				int type = cell.Type.Value;
				long count = cell.SelectedCount.Value;
				if (count == 0)
				{
					continue;
				}

				if (result.ContainsKey(type))
				{
					result[type] += count;
				}
				else
				{
					result.Add(type, count);
				}
			}

			return result;
		}

		#endregion GetSelectedTroops

		public void SetViewMode(bool isViewingFormedHeroSquad)
		{
			SetViewMode(AttackStrategist, AttackTroopCells, isViewingFormedHeroSquad);
			SetViewMode(DefenseStrategist, DefenseTroopCells, isViewingFormedHeroSquad);
			SetViewMode(ReconStrategist, ReconTroopCells, isViewingFormedHeroSquad);
		}

		/// <summary>
		/// For an active strategist with a positive type, the cells it supports are marked, and its
		/// progress is filled from the total counts of every regular cell in the group. The cells'
		/// view mode is set in every case.
		/// </summary>
		private void SetViewMode(TroopCellContext strateg, Collection<TroopCellContext> cells, bool isViewingFormedHeroSquad)
		{

			if (strateg != null && strateg.IsStrategy && strateg.Type > 0)
			{
				strateg.SetViewMode(true, isViewingFormedHeroSquad);
				MakeCellsStrategy(cells, true, strateg.TroopType);
				strateg.FillUpStrategyProgress(CellsToTroops(cells));
			}

			foreach (var cell in cells)
			{
				cell.SetViewMode(true, isViewingFormedHeroSquad);
			}
		}

		/// <summary>
		/// Progress comes from the selected regular cells of that kind, merged with
		/// _additionalTroops by SendTroopsHelper.MergeTroops. Other kinds are ignored.
		/// </summary>
		public void OnStrategyProgressChanged(TroopsKindId kindId)
		{
			switch (kindId)
			{
				case TroopsKindId.Attacking:
					AttackStrategist.SetStrategistProgress(SendTroopsHelper.MergeTroops(GetSelectedTroops(AttackTroopCells), _additionalTroops), false);
					break;
				case TroopsKindId.Defensive:
					DefenseStrategist.SetStrategistProgress(SendTroopsHelper.MergeTroops(GetSelectedTroops(DefenseTroopCells), _additionalTroops), false);
					break;
				case TroopsKindId.Recon:
					ReconStrategist.SetStrategistProgress(SendTroopsHelper.MergeTroops(GetSelectedTroops(ReconTroopCells), _additionalTroops), false);
					break;
			}
		}

		/// <summary>
		/// A group counts as selected if it was already highlighted or if its strategist marked at
		/// least one cell. Unselected groups, including those with no strategist entry, have every
		/// cell unmarked. Selected groups get their progress recomputed.
		/// </summary>
		public void OnStrategSelected(Dictionary<SceneObjectType, long> troops)
		{
			bool attackStratSelected = false;
			bool defenceStrategSelected = false;
			bool reconStrategSelected = false;
			foreach (var kvp in troops)
			{
				if (!kvp.Key.IsStrategist)
				{
					continue;
				}
				switch (kvp.Key.TroopsInfo.KindId)
				{
					case TroopsKindId.Attacking:
						attackStratSelected = _isAttackGroupHighlighted || OnStrategSelected(kvp.Key, kvp.Value);
						break;
					case TroopsKindId.Defensive:
						defenceStrategSelected = _isDefenseGroupHighlighted || OnStrategSelected(kvp.Key, kvp.Value);
						break;
					case TroopsKindId.Recon:
						reconStrategSelected = _isReconGroupHighlighted || OnStrategSelected(kvp.Key, kvp.Value);
						break;
				}
			}

			if (!attackStratSelected)
			{
				_isAttackGroupHighlighted = false;
				MakeCellsStrategy(AttackTroopCells, _isAttackGroupHighlighted);
			}
			else
			{
				OnStrategyProgressChanged(TroopsKindId.Attacking);
			}
			if (!defenceStrategSelected)
			{
				_isDefenseGroupHighlighted = false;
				MakeCellsStrategy(DefenseTroopCells, _isDefenseGroupHighlighted);
			}
			else
			{
				OnStrategyProgressChanged(TroopsKindId.Defensive);
			}
			if (!reconStrategSelected)
			{
				_isReconGroupHighlighted = false;
				MakeCellsStrategy(ReconTroopCells, _isReconGroupHighlighted);
			}
			else
			{
				OnStrategyProgressChanged(TroopsKindId.Recon);
			}
		}

		/// <summary>
		/// Marks or unmarks the supported cells according to whether count &gt; 0. The return value
		/// says whether any cell was touched, not whether the group is highlighted, so a count of 0
		/// with supported cells still returns true.
		/// </summary>
		public bool OnStrategSelected(SceneObjectType sot, long count)
		{
			switch (sot.TroopsInfo.KindId)
			{
				case TroopsKindId.Attacking:
					_isAttackGroupHighlighted = count > 0;
					return MakeCellsStrategy(AttackTroopCells, _isAttackGroupHighlighted, sot);

				case TroopsKindId.Defensive:
					_isDefenseGroupHighlighted = count > 0;
					return MakeCellsStrategy(DefenseTroopCells, _isDefenseGroupHighlighted, sot);

				case TroopsKindId.Recon:
					_isReconGroupHighlighted = count > 0;
					return MakeCellsStrategy(ReconTroopCells, _isReconGroupHighlighted, sot);
			}
			return false;
		}

		/// <summary>
		/// Copies the dictionary so later changes by the caller don't leak in, then recomputes the
		/// progress of all three strategists.
		/// </summary>
		public void OnAdditionalTroopsSelected(Dictionary<int, long> troops)
		{
			_additionalTroops = new Dictionary<int, long>(troops);
			OnStrategyProgressChanged(TroopsKindId.Attacking);
			OnStrategyProgressChanged(TroopsKindId.Defensive);
			OnStrategyProgressChanged(TroopsKindId.Recon);
		}

		/// <summary>
		/// Runs the handler chosen by the last hero-squad setter, and does nothing if none was set.
		/// </summary>
		private void OnHeroSquadsButtonClick()
		{
			if (_onShowHeroSquadClick != null)
			{
				_onShowHeroSquadClick();
			}
		}

		private void OnEmitterReinforcementSquadsClick()
		{
			List<Unit> units;
			using (var userContext = AppModel.ReadUser())
			{
				// The read context is disposed right after the unit list is taken.
				units = userContext.Locations.GetUnitsOnLocation(Math.Abs(_currentLocationId));
			}

			// The owner and squad lists are built from the same filtered units in the same order,
			// so index i in both refers to one hero unit.
			var heroUnits = units.Where(unit => unit.ContainsHero).ToList();
			var ownerIds = heroUnits.Select(unit => unit.OwnerUserId).ToList();
			var heroSquads = heroUnits.Select(unit => unit.TroopsPayload.HeroSquad.Troops).ToList();

			AppViewModel.Forms.Open(FormType.BattleResultDestroyedHeroesForm,
			                        new BattleResultDestroyedHeroesFormContext.State
			                        {
										HeroSquadsTroops = heroSquads,
				                        HeroSquadsOwners = ownerIds
			                        });
		}

		private void OnShowHeroSquadUnitsClick()
		{
			SendTroopsForm.HeroSquadReview(_ownerId, _heroSquadTroops);
		}

		/// <summary>
		/// ToDictionary throws if two cells share a troop type id. The callers pass regular cells,
		/// which AddCellIfHasNotExisted keeps unique, plus strategists.
		/// </summary>
		private static Dictionary<int, long> CellsToTroops(Collection<TroopCellContext> cells)
		{
			return cells.Select(x => new { key = x.TroopType.Value.Id, value = x.TotalCount.Value })
				.ToDictionary(x => x.key, x => x.value);
		}

		/// <summary>
		/// Without a strategist type, every cell is set. With one, only the cells its
		/// SupportParameters support are set, and none are set if it has no SupportParameters.
		/// Returns true if any cell was set, so an empty list gives false.
		/// </summary>
		private static bool MakeCellsStrategy(Collection<TroopCellContext> cells, bool state = true, SceneObjectType sot = null)
		{
			bool isSetStrategy = false;

			foreach (var cell in cells)
			{
				if (sot == null)
				{
					cell.IsInStrategyGroup.Set(state);
					isSetStrategy = true;
				}
				else if (sot.TroopsInfo.SupportParameters != null 
					&& sot.TroopsInfo.SupportParameters.Supports((TroopsTypeId)cell.Type.Value))
				{
					cell.IsInStrategyGroup.Set(state);
					isSetStrategy = true;
				}
			}

			return isSetStrategy;
		}

		/// <summary>
		/// Only the regular cell lists drive visibility. A group holding just a strategist stays
		/// hidden.
		/// </summary>
		private void UpdateTroopsVisibility()
		{
			AttackTroopsVisibility.Set(AttackTroopCells.AotAny());
			DefenseTroopsVisibility.Set(DefenseTroopCells.AotAny());
			ReconTroopsVisibility.Set(ReconTroopCells.AotAny());
		}
	}
}
