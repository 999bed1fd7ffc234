/*
 * Builds the grouped troop list for a send-troops or review panel from a State snapshot of troop
 * counts per type. Set stores the state and derives the empty flag and titles. CreateGroups then
 * rebuilds the visible and hidden group collections from a cache of TroopsGroupContext objects
 * keyed by group id, so groups and their cells carry over between refreshes while the cache is
 * kept. Selection, focus and strategist changes are passed to each visible group, and totals are
 * gathered back by merging the per-group dictionaries. Set must run before the other public
 * members, since nearly all of them read _state.
 */
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Assets.Model.Base;
using Assets.Model.Base.Gameplay;
using Assets.Model.Base.Gameplay.Common.SceneObjectTypes;
using Assets.Model.Base.Gameplay.Common.SceneObjectTypes.Info;
using Assets.Model.Base.Gameplay.Static;
using Assets.Model.Base.Gameplay.Troops;
using Assets.ViewModel.Base.Common.Contextes;
using Assets.ViewModel.Base.Common.Contextes.Core;
using Assets.ViewModel.Base.Controls;

namespace Assets.ViewModel.Base.Forms.SendTroops
{
	public class TroopsGroupsContext : SimpleContext
	{
		/// <summary>
		/// Input snapshot passed to Set. TroopsCountByType maps troop type ids to counts and
		/// decides which cells survive a rebuild; LostTroops, when present, becomes the selection.
		/// </summary>
		public class State
		{
			public Dictionary<int, long> TroopsCountByType;
			public string Title;
			public TroopsFilterCategories FilterCategories;
			public long OwnerId;
			public bool HeroShownOutsideTroops;
			public BattleResult.HeroBattleInfo BattleResultHeroInfo;
			public Dictionary<int, long> LostTroops;
			public bool IsFormedHeroSquad;
			public Dictionary<int, long> HeroSquadsTroops;
			public long? LocationId;
			public bool HideHero;
            public bool IsMonsterAttack;
			public bool IsSquadCreation;
		}

		public readonly BoolProperty IsEmpty = new BoolProperty();
		public readonly StringProperty EmptyText = new StringProperty();
		public readonly StringProperty TitleText = new StringProperty();
		public readonly StringProperty SelectedTroops = new StringProperty();
		public readonly StringProperty SelectedTitle = new StringProperty();

		public readonly BoolProperty ShowSelectionIcon = new BoolProperty();
		public readonly IntProperty SelectionIconId = new IntProperty();

		public readonly Collection<TroopsGroupContext> TroopsGroups = new Collection<TroopsGroupContext>();
		public readonly Collection<TroopsGroupContext> TroopsGroupsInvisible = new Collection<TroopsGroupContext>();
		public readonly BoolProperty HeroSquadIconVisible = new BoolProperty();

		public System.Action<TroopCellContext> OnCellFocused;

		bool _heroIsHere;
		long _heroSquadLosses;
		long _heroSquadInitial;

		/// <summary>
		/// One-shot focus override: when set, CreateGroups uses it instead of the currently focused
		/// cell and then clears it.
		/// </summary>
		int? _focusedTypeId;
		State _state;
		/// <summary>
		/// Cache of groups by numeric TroopsGroupId. It is created lazily in CreateGroups, emptied
		/// on enable and pruned by CleanUpGroups before each rebuild.
		/// </summary>
		Dictionary<int, TroopsGroupContext> _groupsById;
		/// <summary>
		/// Selection captured on the first rebuild during squad creation.
		/// RevertHeroSquadSelectionChanges uses it, and it is dropped on disable.
		/// </summary>
		Dictionary<int, long> _initiallySelectedTroops;

		TroopsOwnerType OwnerType
		{
			// The current user is Own; NPC troops (negative owner ids) and allies are foreign.
			get { return _state.OwnerId == AppModel.UserId ? TroopsOwnerType.Own : TroopsOwnerType.Foreign; }
		}

				
		public TroopsGroupsContext()
		{
			/* empty */
		}

		/// <summary>
		/// A null TroopsCountByType clears both collections and skips group building, hero losses
		/// and the selection icon, so those keep their earlier values.
		/// </summary>
		public void Set(UserReadContext user, State state)
		{
			_state = state;

			UpdateValues();

			if (_state.TroopsCountByType == null)
			{
				TroopsGroups.Clear();
				TroopsGroupsInvisible.Clear();
				return;
			}

			CreateGroups(user);

			UpdateHeroLoses();

			InitSelectionIcon();
		}

		protected override void OnDisabled() 
		{
			base.OnDisabled();
			// Dropping the stored selection makes the next squad-creation rebuild capture a fresh
			// baseline.
			_initiallySelectedTroops = null;
		}


		protected override void OnEnabled()
		{
			// Emptying the cache forces every group to be created anew, with the current owner id,
			// on the next Set.
			if (_groupsById != null)
				_groupsById.Clear();
		}
    

		public void SetViewMode()
		{
			foreach (var group in TroopsGroups)
				group.SetViewMode(_state.IsFormedHeroSquad);
		}


		/// <summary>
		/// Stops at the first group that reports a focused cell. Returns false when no group takes
		/// focus or there are no groups.
		/// </summary>
		public bool FocusNearestCell(TroopsKindId kind, bool strict = false)
		{
			var focused = false;

			foreach (var group in TroopsGroups)
			{
				focused = group.FocusNearestCell(kind, strict);

				if (focused)
					break;
			}

			return focused;
		}


		public int? GetFocusedTypeId()
		{
			foreach (var group in TroopsGroups)
			{
				var typeId = group.GetFocusedTypeId();

				if (typeId != null)
					return typeId;
			}

			return null;
		}


		public void SelectTroops(TroopsKindId kindId)
		{
			foreach (var group in TroopsGroups)
				group.SelectTroops(kindId);
		}


		public void SelectTroops(Dictionary<int, long> troops)
		{
			foreach (var group in TroopsGroups)
				group.SelectTroops(troops);
		}


		public void UnselectTroops(TroopsKindId kindId)
		{
			foreach (var group in TroopsGroups)
				group.UnselectTroops(kindId);
		}


		public bool HasAttackTroops()
		{
			return TroopsGroups.Any(group => group.HasAttackTroops);
		}


		public bool HasDefenseTroops()
		{
			return TroopsGroups.Any(group => group.HasDefenseTroops);
		}


		public bool HasReconTroops()
		{
			return TroopsGroups.Any(group => group.HasReconTroops);
		}

		/// <summary>
		/// Null or empty group selections are skipped. MergeTroops returns the dictionary to
		/// continue with, so the result is reassigned.
		/// </summary>
		public Dictionary<int, long> GetSelectedTroops(bool strategsOnly = false)
		{
			var result = new Dictionary<int, long>();

			foreach (var group in TroopsGroups)
			{
				var troops = group.GetSelectedTroops(strategsOnly);

				if (troops != null && troops.AotAny())
					result = SendTroopsHelper.MergeTroops(result, troops);
			}

			return result;
		}

		/// <summary>
		/// Unlike GetSelectedTroops, this also counts a hidden hero group in TroopsGroupsInvisible.
		/// </summary>
		public Dictionary<int, long> GetAllTroops()
		{
			var result = new Dictionary<int, long>();
			AddTroopsFromCollection(TroopsGroups, ref result);
			AddTroopsFromCollection(TroopsGroupsInvisible, ref result);
			
			return result;
		}

		/// <summary>
		/// The dictionary is passed by ref because MergeTroops hands back the dictionary to
		/// continue with, and the caller must see it. A group with heroes adds a HeroUnit1 entry of
		/// 1 only if that key is still absent.
		/// </summary>
		void AddTroopsFromCollection(IEnumerable<TroopsGroupContext> troopsGroups, ref Dictionary<int, long> resultStorage)
		{
			foreach (var group in troopsGroups)
			{
				var troops = group.GetAllTroops();

				if (troops != null && troops.AotAny())
				{
					resultStorage = SendTroopsHelper.MergeTroops(resultStorage, troops);
				}

				if (group.HasHeroes && !resultStorage.ContainsKey((int)TroopsTypeId.HeroUnit1))
					resultStorage.Add((int)TroopsTypeId.HeroUnit1, 1);
			}
		}


		public void UpdateSelection()
		{
			switch (_state.FilterCategories)
			{
				case TroopsFilterCategories.TroopsReviewAllUnits:
				case TroopsFilterCategories.TroopsReviewUserUnits:
					SelectedTroops.Set(SendTroopsHelper.CalculateCount(GetAllTroops()).ToString(CultureInfo.CurrentCulture));
					break;

				case TroopsFilterCategories.HeroSquadReview:
					SelectedTroops.Set(SendTroopsHelper.CalculateCount(GetAllTroops(), true).ToString(CultureInfo.CurrentCulture));
					break;

				case TroopsFilterCategories.AllUnitsInEmitter:
                case TroopsFilterCategories.AllyUnitInEmitter:
					// In emitter views the total adds, for each group with heroes, its hero squad
					// units plus its heroes.
					SelectedTroops.Set((SendTroopsHelper.CalculateCount(GetAllTroops(), true) +
					                    	TroopsGroups.Where(group => group.HasHeroes).Sum(group => group.NumUnitsInHeroSquads + group.HeroesCount)).ToString(CultureInfo.CurrentCulture));
					break;

				case TroopsFilterCategories.HeroSquadLosses:
					// Shows hero squad losses over the initial size, e.g. "3/10", using values set
					// in UpdateHeroLoses.
					SelectedTroops.Set(string.Format("{0}/{1}", _heroSquadLosses, _heroSquadInitial));
					break;

				// Example: 5 selected of 20 in total gives "5 " followed by the localized format
				// filled with 20.
				default:
					var currentCount = SendTroopsHelper.CalculateCount(GetSelectedTroops());
					var maxCount = SendTroopsHelper.CalculateCount(GetAllTroops());

					var format = Localization.Get("forms-formCyborgsLab_cyborgsCountPanel_from");
					var supplement = string.Format(format, maxCount);
					var result = string.Format("{0} {1}", currentCount, supplement);

					SelectedTroops.Set(result);
					break;
			}
		}


		/// <summary>
		/// Rebuilds the groups with the selection captured at the start of squad creation. Does
		/// nothing outside squad creation or before a capture.
		/// </summary>
		public void RevertHeroSquadSelectionChanges()
		{
			if (!_state.IsSquadCreation || _initiallySelectedTroops == null)
				return;

			using (var user = AppModel.ReadUser())
				CreateGroups(user, _initiallySelectedTroops);
		}
   

		/// <summary>
		/// Strategist changes are ignored while the emitter troops are locked for this user.
		/// </summary>
		public void OnStrategSelected(Dictionary<SceneObjectType, long> troops)
		{
			if (IsNotControllableEmitterTroops())
				return;

			foreach (var group in TroopsGroups)
				group.OnStrategSelected(troops);
		}


		public void OnStrategSelected(SceneObjectType sot, long count)
		{
			if (IsNotControllableEmitterTroops())
				return;

			foreach (var group in TroopsGroups)
				group.OnStrategSelected(sot, count);
		}


		public void OnNonStrategSelected(Dictionary<int, long> troops)
		{
			if (IsNotControllableEmitterTroops())
				return;

			foreach (var group in TroopsGroups)
				group.OnAdditionalTroopsSelected(troops);
		}


		void UpdateValues()
		{
			var isEmpty = _state.TroopsCountByType == null || !_state.TroopsCountByType.AotAny();
			// For a squad that is not formed, this is true when the only entry is HeroUnit1. For
			// example, {HeroUnit1: 1} with no shown hero squad troops counts as empty.
			var heroOnly = _state.TroopsCountByType != null && (_state.IsFormedHeroSquad
			                                                    	? _state.TroopsCountByType.Count == 0
			                                                    	: _state.TroopsCountByType.Count == 1) &&
			                                                    	  _state.TroopsCountByType.ContainsKey((int)TroopsTypeId.HeroUnit1);
			// True when no hero squad troops would be shown, either because there are none or
			// because the hero is hidden.
			var squadOnly = _state.HeroSquadsTroops == null || !_state.HeroSquadsTroops.AotAny() || _state.HideHero;

			IsEmpty.Set((isEmpty || heroOnly) && squadOnly);

			EmptyText.SetLocalizedValue("form-formCommandCenter_tabMySector_empty_list");
			TitleText.SetLocalizedValue(_state.Title);

			SelectedTitle.SetLocalizedValue(SendTroopsHelper.GetSectorTroopsFrameSelectedTitle(_state.FilterCategories));
		}


		void UpdateHeroLoses()
		{
			if (_state.BattleResultHeroInfo != null)
			{
				// Missing counts fall back to 0, and UpdateSelection is run again so the losses
				// text uses them.
				_heroSquadLosses = _state.BattleResultHeroInfo.TroopsLossesCount ?? 0;
				_heroSquadInitial = _state.BattleResultHeroInfo.TroopsInitialCount ?? 0;
				HeroSquadIconVisible.Set(true);
				UpdateSelection();
			}
		}


		/// <summary>
		/// &amp;&amp; binds tighter than ||, so AllUnitsInEmitter is always locked, while
		/// AllyUnitInEmitter is locked only when the owner is not the current user.
		/// </summary>
		bool IsNotControllableEmitterTroops()
		{
			return _state.FilterCategories == TroopsFilterCategories.AllUnitsInEmitter ||
			       _state.FilterCategories == TroopsFilterCategories.AllyUnitInEmitter && !(OwnerType == TroopsOwnerType.Own);
		}

		void CreateGroups(UserReadContext user, Dictionary<int, long> selectedTroops = null)
		{
			if (_groupsById == null)
				_groupsById = new Dictionary<int, TroopsGroupContext>();

			// The selection is resolved before CleanUpGroups, so the existing groups can still
			// report what is selected.
			DefineSelectedTroops(ref selectedTroops);

			// Only the first non-null selection during squad creation is kept as the revert
			// baseline.
			if (_state.IsSquadCreation && _initiallySelectedTroops == null && selectedTroops != null)
			{
				_initiallySelectedTroops = selectedTroops;
			}

			// Focus is read from the existing groups before cleanup and the rebuild, so the same
			// troop type stays focused across a refresh.
			var focusedTypeId = _focusedTypeId;

			if (focusedTypeId == null)
				focusedTypeId = GetFocusedTypeId();
			else
				_focusedTypeId = null;

			CleanUpGroups();
			UpdateTroopsGroupsInCache(user, selectedTroops, focusedTypeId);
			UpdateHeroTroopsGroupInCache(user);

			// The hero group goes first, followed by the fixed order in
			// FetchTroopsGroupsFromCache.
			var groups = new List<TroopsGroupContext>();
			var groupsInvisible = new List<TroopsGroupContext>();
			FetchHeroTroopsGroupFromCache(groups, groupsInvisible);
			FetchTroopsGroupsFromCache(groups);

			TroopsGroups.Set3(groups);
			TroopsGroupsInvisible.Set3(groupsInvisible);
		}

		/// <summary>
		/// A selection given by the caller is kept. Otherwise, locked emitter troops or a formed
		/// hero squad with no losses select a copy of all counts. In other cases losses are
		/// selected if present, else the current selection of the existing groups, which carries it
		/// across rebuilds.
		/// </summary>
		void DefineSelectedTroops(ref Dictionary<int, long> selectedTroops)
		{
			if (selectedTroops != null)
				return;
			
			if (IsNotControllableEmitterTroops() || _state.IsFormedHeroSquad && _state.LostTroops == null)
				selectedTroops = _state.TroopsCountByType.ToDictionary(p => p.Key, p => p.Value);
			else
			{
				if (_state.LostTroops != null)
					selectedTroops = _state.LostTroops;
				else
					selectedTroops = GetSelectedTroops();
			}
		}

		/// <summary>
		/// A group is dropped when its strategist's type is no longer counted. It is also dropped
		/// when, after uncounted cells are removed, it has no cells, no heroes and no strategist.
		/// </summary>
		void CleanUpGroups()
		{
			var toRemove = new List<int>();

			foreach (var pair in _groupsById)
			{
				TroopCellContext strategist = null;

				if (pair.Value.IsAttackStrategyGroup)
				{
					strategist = pair.Value.AttackStrategist;
				}
				else if (pair.Value.IsDefenseStrategyGroup)
				{
					strategist = pair.Value.DefenseStrategist;
				}
				else if (pair.Value.IsReconStrategyGroup)
				{
					strategist = pair.Value.ReconStrategist;
				}

				var isStrategistUnused = strategist != null && IsTroopCellUnused(strategist);

				RemoveUnusedCells(pair.Value.AttackTroopCells);
				RemoveUnusedCells(pair.Value.DefenseTroopCells);
				RemoveUnusedCells(pair.Value.ReconTroopCells);

				var isStrategyGroupEmpty = pair.Value.AttackTroopCells.Count == 0 && pair.Value.DefenseTroopCells.Count == 0 &&
				                           pair.Value.ReconTroopCells.Count == 0 && !pair.Value.HasHeroes && strategist == null;
			    var isGroupStrategyGarbage = isStrategyGroupEmpty || isStrategistUnused;

			    if (isGroupStrategyGarbage)
					toRemove.Add(pair.Key);
			}

			// Keys are removed after the loop because changing a Dictionary while enumerating it
			// throws.
			for (int i = 0, n = toRemove.Count; i < n; i++)
				_groupsById.Remove(toRemove[i]);
		}


		void UpdateTroopsGroupsInCache(UserReadContext user, Dictionary<int, long> selectedTroops, int? focusedTypeId)
		{
			foreach (var pair in _state.TroopsCountByType)
			{
				var sot = StaticData.GetObjectType(pair.Key);

				// Types unknown to StaticData, or that are not troops, get no group or cell.
				if (sot == null || !sot.IsTroop)
					continue;

				var groupId = sot.TroopsInfo.GroupId;
				var group = GetOrCreate(groupId);

				// With battle results, the hero group only receives the hero battle info and gets
				// no cells.
				if (groupId == TroopsGroupId.Hero && _state.BattleResultHeroInfo != null)
				{
					group.SetSingleHeroBattleInfo(_state.BattleResultHeroInfo);
					continue;
				}

				var locked = IsNotControllableEmitterTroops();
				var focused = sot.Id == focusedTypeId;

				group.AddTroops(user, sot, pair.Value, focused, locked, OnCellFocused, selectedTroops,
				                _state.BattleResultHeroInfo != null, _state.IsFormedHeroSquad);
			}
		}


		void UpdateHeroTroopsGroupInCache(UserReadContext user)
		{
			if (_state.HeroSquadsTroops == null || _state.HeroSquadsTroops.Count <= 0)
				return;

			// The hero group is created whenever squad troops exist, but only the three listed
			// categories fill it with data.
			var group = GetOrCreate(TroopsGroupId.Hero);

			switch (_state.FilterCategories)
			{
				case TroopsFilterCategories.AllUnitsInEmitter:
					group.SetEmitterGarrisonHeroesDataAllUsers(user, _state.HeroSquadsTroops, _state.LocationId);
					break;
				case TroopsFilterCategories.AllyUnitInEmitter:
					group.SetEmitterGarrisonHeroesDataOneUser(user, _state.HeroSquadsTroops, _state.LocationId);
                    break;

                case TroopsFilterCategories.Moving:
					group.SetMovingTroopsSquadData(user, _state.HeroSquadsTroops);
					break;
			}
		}


		void FetchTroopsGroupsFromCache(List<TroopsGroupContext> groups)
		{
			// Only these five ids are fetched, in this order; other cached groups, apart from the
			// hero group, are not shown.
			if (_groupsById.ContainsKey((int)TroopsGroupId.OwnArmy))
				groups.Add(_groupsById[(int)TroopsGroupId.OwnArmy]);

			if (_groupsById.ContainsKey((int)TroopsGroupId.Robots))
				groups.Add(_groupsById[(int)TroopsGroupId.Robots]);

			if (_groupsById.ContainsKey((int)TroopsGroupId.OwnEquipment))
				groups.Add(_groupsById[(int)TroopsGroupId.OwnEquipment]);

			if (_groupsById.ContainsKey((int)TroopsGroupId.Gear))
				groups.Add(_groupsById[(int)TroopsGroupId.Gear]);

			if (_groupsById.ContainsKey((int)TroopsGroupId.AbandonedArmy))
				groups.Add(_groupsById[(int)TroopsGroupId.AbandonedArmy]);
		}


		void FetchHeroTroopsGroupFromCache(List<TroopsGroupContext> groups, List<TroopsGroupContext> groupsInvisible)
		{
			_heroIsHere = _groupsById.ContainsKey((int)TroopsGroupId.Hero);

			if (_state.HeroShownOutsideTroops || !_heroIsHere) return;

			var group = _groupsById[(int)TroopsGroupId.Hero];

			// A hidden hero group stays out of the visible list but still counts in GetAllTroops.
			if (_state.HideHero) groupsInvisible.Add(group);
			else groups.Add(group);
		}


		void RemoveUnusedCells(Collection<TroopCellContext> cells)
		{
			var i = 0;

			// The index advances only when a cell is kept, because a removal shifts the next cell
			// into position i.
			while (i < cells.Count)
			{
				if (IsTroopCellUnused(cells[i]))
					cells.Remove(i);
				else
					++i;
			}
		}


		bool IsTroopCellUnused(TroopCellContext cell)
		{
			// TryGetValue leaves count at 0 for a missing type, so absent types and zero counts
			// both count as unused.
			long count;
			_state.TroopsCountByType.TryGetValue(cell.Type, out count);
			return count == 0;
		}

		TroopsGroupContext GetOrCreate(TroopsGroupId groupId)
		{
			if (!_groupsById.ContainsKey((int)groupId))
			{
				var newGroup = new TroopsGroupContext();
				// The group takes the owner id current at creation and keeps it while it stays
				// cached.
				newGroup.Set(groupId, _state.OwnerId);

				_groupsById.Add((int)groupId, newGroup);
			}

			return _groupsById[(int)groupId];
		}

		void InitSelectionIcon()
		{
			ShowSelectionIcon.Set(_state.FilterCategories == TroopsFilterCategories.HeroSquadReview);

			if (!ShowSelectionIcon)
				return;

			// The icon id is the numeric value of the filter category.
			SelectionIconId.Set((int)_state.FilterCategories);
		}
	}
}
