/*
 * Drives a two-mode world map, Normal and Towers, keeping a separate camera position and request
 * rectangle for each mode. Moving the map writes the current mode's position; the property change
 * runs RefreshPosition, which recomputes the home and emitter arrows and then refilters the cached
 * map reply into the observable sets. RefreshMap sends one server request for the active mode's
 * rectangle. CommandExecuting blocks a second request until the first finishes. Raids and units
 * come from local user data rather than from the reply.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Assets.Model.Base.Gameplay.Locations;
using Assets.Model.Base.Gameplay.Locations.Notes;
using Assets.Model.Base.Gameplay.Map;
using Assets.Model.Base.Gameplay.Raids.Data;
using Assets.Model.Base.Gameplay.Static;
using Assets.Model.Base.Gameplay.Units;
using Assets.Model.Base.Gameplay.Users.Notes;
using Assets.Model.Base.Network.GameServer;
using Assets.ViewModel.Base.Common.Contextes;
using Assets.ViewModel.Base.Common.Contextes.Core;
using Assets.ViewModel.Base.Common.Navigation;
using UnityEngine;
using Assets.Model.Base.Common.Localization;
using Assets.Model.Base.Gameplay;
using Assets.ViewModel.Base.Popups;
using Assets.Model.Base.Gameplay.Common.SceneObjectTypes;
using Assets.Model.Base.Gameplay.Troops;
using Assets.Views.Base.GlobalMap;
using Assets.Model.Base;

namespace Assets.ViewModel.Base.Controls.MainScene.Map
{
	public class GlobalMapContext: RefreshableContext
	{
		/// <summary>
		/// The mode is stored as an int in GlobalMapMode, and GlobalMapState casts it both ways, so
		/// the two always agree.
		/// </summary>
		public enum GlobalMapStates
		{
			Normal = 0,
			Towers = 1,
		}

		public readonly MapPosContext MapPosInputContext;
		/// <summary>
		/// Each set is keyed by the id selector passed in the constructor, so Set with a new list
		/// matches existing child contexts by that key.
		/// </summary>
		public readonly ObservableSet<GlobalMapSectorContext, UserNote> Sectors;
		public readonly ObservableSet<GlobalMapLocationContext, LocationNote> Locations;
		public readonly ObservableSet<GlobalMapMonsterContext, LocationNote> Monsters;
		public readonly ObservableSet<GlobalMapTowerLocationContext, LocationNote> TowerLocations;
		public readonly ObservableSet<GlobalMapTowerLocationContext, LocationNote> TowerLocationsPins;
		public readonly ObservableSet<GlobalMapTowerLocationAreaContext, LocationNote> TowerLocationsArea;
		public readonly ObservableSet<GlobalMapRaidLocationContext, RaidLocation> Raids;
		public readonly ObservableSet<GlobalMapUnitContext, Unit> Units;
		public readonly ObservableSet<GlobalMapWonderLocationContext, LocationNote> Wonder;

		/// <summary>
		/// Set in Refresh to the sum of the two popup managers' counts.
		/// </summary>
		public readonly IntProperty OpenedPopupsCount = new IntProperty();
		public readonly GlobalMapSquadAmountContext SquadAmount = new GlobalMapSquadAmountContext();
		/// <summary>
		/// True from a map command's start to its finish; RefreshMap returns early while it is set,
		/// so only one request runs at a time.
		/// </summary>
		public readonly BoolProperty CommandExecuting = new BoolProperty();

		public readonly StringProperty HomeDistance = new StringProperty();
		public readonly StringProperty EmitterDistance = new StringProperty();
		public readonly IntProperty HomeRotation = new IntProperty();
		public readonly IntProperty EmitterRotation = new IntProperty();
		public readonly BoolProperty HomeArrowVisibility = new BoolProperty();
		public readonly BoolProperty EmitterArrowVisibility = new BoolProperty();
		/// <summary>
		/// Normal and Towers modes each keep their own position and rectangle; MoveMapToPosition
		/// writes only the one for the current mode.
		/// </summary>
		public readonly MapPosProperty CurrentNormalPosition = new MapPosProperty();
		public readonly MapPosProperty CurrentEmittersPosition = new MapPosProperty();
		public readonly MapPosProperty UserPosition = new MapPosProperty();
		public readonly MapRectProperty CurrentNormalRect = new MapRectProperty();
		public readonly MapRectProperty CurrentEmittersRect = new MapRectProperty();

		public event Action<GetTowersMapCmd> TowersLocationUpdated;
		public event Action<MapPosStruct, bool> MapNormalPositionChanged;
		public event Action<MapPosStruct> MapEmittersPositionChanged;
		public readonly IntProperty MinCoordValue = new IntProperty(-50000);
		public readonly IntProperty MaxCoordValue = new IntProperty(50000);
		/// <summary>
		/// Supplies the matrix that IsVisible uses to project a grid position before the visibility
		/// test.
		/// </summary>
		public readonly Property<Func<Matrix4x4>> LocalPointToWorld = new Property<Func<Matrix4x4>>();
		public readonly Property<IVisibilityChecker> VisibilityChecker = new Property<IVisibilityChecker>();
	    public readonly Property<int> GlobalMapMode = new Property<int>((int) GlobalMapStates.Normal);
		public readonly StringProperty RadarLabel = new StringProperty();

        /// <summary>
        /// The normal position at the last refilter; UpdateVisibleItems skips work while the
        /// position is unchanged, unless forced.
        /// </summary>
        private MapPosStruct _lastUpdatePos;
		/// <summary>
		/// Last GetMapCmd reply; until the first one arrives, UpdateVisibleItems does nothing.
		/// </summary>
		private MapOutput _mapCache;
		/// <summary>
		/// One instance reused by every IsVisible call, created in OnEnabled from the map grid
		/// step.
		/// </summary>
		private ElementPosition _positionCache;

		public GlobalMapContext()
		{
			Sectors = new ObservableSet<GlobalMapSectorContext, UserNote>(n => n.Id);
			Locations = new ObservableSet<GlobalMapLocationContext, LocationNote>(n => n.Id);
			Monsters = new ObservableSet<GlobalMapMonsterContext, LocationNote>(n => n.Id);
			TowerLocations = new ObservableSet<GlobalMapTowerLocationContext, LocationNote>(n => n.Id);
			TowerLocationsPins = new ObservableSet<GlobalMapTowerLocationContext, LocationNote>(n => n.Id);
			TowerLocationsArea = new ObservableSet<GlobalMapTowerLocationAreaContext, LocationNote>(n => n.Id);
			Raids = new ObservableSet<GlobalMapRaidLocationContext, RaidLocation>(n => n.Id);
			Units = new ObservableSet<GlobalMapUnitContext, Unit>(n => n.GetCombinedId());
			Wonder = new ObservableSet<GlobalMapWonderLocationContext, LocationNote>(n => n.Id);

			// Typed coordinates from the input context go through GoToPosition, so they move the
			// map in whichever mode is active.
			MapPosInputContext = new MapPosContext().Set(GoToPosition);
		}

		public GlobalMapStates GlobalMapState
		{
			get { return (GlobalMapStates) GlobalMapMode.Value; }
			set { GlobalMapMode.Set((int) value); }
		}

		/// <summary>
		/// In Normal mode the listener also receives the tween flag; the Towers event has no flag,
		/// so tween is ignored there.
		/// </summary>
		public void MoveMapToPosition(MapPosStruct pos, bool tween = false)
		{
			if(GlobalMapState == GlobalMapStates.Normal)
			{
				CurrentNormalPosition.Set(pos);
				if(MapNormalPositionChanged != null)
					MapNormalPositionChanged(CurrentNormalPosition, tween);
			}
			else
			{
				CurrentEmittersPosition.Set(pos);
				if(MapEmittersPositionChanged != null)
					MapEmittersPositionChanged(CurrentEmittersPosition);
			}
		}

		public void Clear()
		{
			Sectors.Clear();
			Locations.Clear();
			Monsters.Clear();
			TowerLocations.Clear();
			TowerLocationsPins.Clear();
			TowerLocationsArea.Clear();
			Raids.Clear();
			Units.Clear();
			Wonder.Clear();
		}

		/// <summary>
		/// Children are enabled first, then the position and checker handlers are attached;
		/// OnDisabled detaches the same handlers, so the two must stay paired.
		/// </summary>
		protected override void OnEnabled()
		{
			Sectors.EnableChildren();
			Locations.EnableChildren();
			Monsters.EnableChildren();
			TowerLocations.EnableChildren();
			TowerLocationsPins.EnableChildren();
			TowerLocationsArea.EnableChildren();
			Raids.EnableChildren();
			Units.EnableChildren();
			Wonder.EnableChildren();
			CurrentNormalPosition.OnChange += RefreshPosition;
			CurrentEmittersPosition.OnChange += RefreshPosition;
			VisibilityChecker.OnChange += OnVisibilityCheckerOnChange;
			_positionCache = new ElementPosition(StaticData.Current.MapData.GridStep);
		}

		protected override void OnDisabled()
		{
			Sectors.DisableChildren();
			Locations.DisableChildren();
			Monsters.DisableChildren();
			TowerLocations.DisableChildren();
			TowerLocationsPins.DisableChildren();
			TowerLocationsArea.DisableChildren();
			Raids.DisableChildren();
			Units.DisableChildren();
			Wonder.DisableChildren();
			CurrentNormalPosition.OnChange -= RefreshPosition;
			CurrentEmittersPosition.OnChange -= RefreshPosition;
			VisibilityChecker.OnChange -= OnVisibilityCheckerOnChange;
			HideAllMenus();
		}

		protected override void Initialize(UserReadContext user)
		{
			// Until map data arrives, Sectors holds only the current user's own note;
			// UpdateVisibleItems later replaces it with visible sectors.
			Sectors.Set(new List<UserNote> { AppModel.UserNotes[AppModel.UserId] });
			// If the radar building type is missing from static data, RadarLabel keeps its
			// previous value.
			SceneObjectType type = StaticData.GetObjectType(BuildingTypeId.BuildingIdIndustrialRadar); 
			if (type != null)
			{
			    string str = type.Name;
			    RadarLabel.Set(str);
			}
		}

		protected override void Subscribe(UserReadContext user)
		{
			Subscriber.Enable(user.Raids.LocationsChanged);
			Subscriber.Enable<Unit>(user.Units.OnUnitStateChanged);
			Subscriber.Enable<Unit>(user.Units.OnUnitRemoved);
			Subscriber.Enable<Unit>(user.Units.OnUnitAdded);
			Subscriber.Enable(AppModel.Map.VisibleUnitsChanged);
			Subscriber.Enable<PopupsCountData>("PopupsCountData");
			// Computes the arrows at once, so they are right before the first refresh event.
			RefreshPosition();
			Subscriber.EnableOnNormalized();
		}

		/// <summary>
		/// Refills raids and units from local data and recomputes the arrows; it sends no server
		/// request, which only RefreshMap does.
		/// </summary>
		protected override void Refresh(UserReadContext user)
		{
			UserPosition.Set(user.MapPos);
			OpenedPopupsCount.Set(AppViewModel.Popups.PopupsCount + AppViewModel.Wizard.PopupsCount);
			FillRaidLocations(user);
			FillUnits(user, AppModel.Map.VisibleUnits);
			RefreshPosition();
		}

		/// <summary>
		/// Runs only when at least one visible unit has arrived; the set is then rebuilt without
		/// them. For example, with 3 visible units and 1 arrived, Units gets the own moving units
		/// plus the 2 still travelling.
		/// </summary>
		protected override void RefreshOnNormalized(UserReadContext user)
		{
			if(AppModel.Map.VisibleUnits != null)
			{
				if(AppModel.Map.VisibleUnits.Count(u => u.IsArrived) > 0)
					FillUnits(user, AppModel.Map.VisibleUnits.Where(u => !u.IsArrived));
			}
		}

		/// <summary>
		/// Checks run cheapest first: app inactive, context disabled, or a request already running
		/// each end the call silently.
		/// </summary>
		public void RefreshMap()
		{
			if(!AppModel.IsActive)
				return;

			if(!Enabled) return;
			if(CommandExecuting.Value) return;

			if(GlobalMapState == GlobalMapStates.Normal)
			{
				// A rectangle with zero or negative area sends no request.
				if(CurrentNormalRect.Value.Square() <= 0)
					return;
				MapRect intRect = CurrentNormalRect.GetRect() ;

				new GetMapCmd(intRect)
					.IfRequestStart(OnCmdRequest)
					.IfStarting(StartHandler)
					.IfOk(OKHandler)
					.IfFinished(FinishHandler)
					.Execute();

                // Raids and units are refilled from local data straight after the request is sent,
                // without waiting for the reply.
                using(var user = AppModel.ReadUser())
				{
					FillRaidLocations(user);
					FillUnits(user, AppModel.Map.VisibleUnits);
				}
			}
			else
			{
				// The towers request has no request-start hook and ends in OKTowersHandler, which
				// leaves _mapCache untouched.
				if(GlobalMapState == GlobalMapStates.Towers)
				{
					if(CurrentEmittersRect.Value.Square() <= 0)
						return;

					new GetTowersMapCmd(CurrentEmittersRect.GetRect())
                        .IfStarting(StartHandler)
					    .IfOk(OKTowersHandler)
					    .IfFinished(FinishHandler)
 		                .Execute();
				}
			}
		}

		/// <summary>
		/// Raids are filtered by the Normal-mode rectangle even when called in Towers mode.
		/// </summary>
		private void FillRaidLocations(UserReadContext user)
		{
			Raids.Set(user.Raids.FilterLocations(CurrentNormalRect));
		}

		/// <summary>
		/// Own units must be moving and have a nonzero target user, plus either a non-Bunker troop
		/// order or a trading payload; a unit with TargetUserId 0 is dropped. Then the external
		/// units are appended unfiltered.
		/// </summary>
		private void FillUnits(UserReadContext user, IEnumerable<Unit> externalUnits)
		{
			var selfUnits = user.Units.GetUnits(UnitFilterTypeId.Any, UnitFilterStateId.Moving, UnitFilterOwnerId.Any, TroopsOrderId.All);

			var targetUnits = selfUnits.Where(unit => unit.TargetUserId != 0 &&
				((unit.TroopsPayload != null && unit.TroopsPayload.Order != TroopsOrderId.Bunker) ||
				    unit.TradingPayload != null)
				).ToList();
			
			if(externalUnits != null)
				targetUnits.AddRange(externalUnits);

			Units.Set(targetUnits);
		}
		
		private void StartHandler(WrapperCmd<MapOutput> c)
		{
			CommandExecuting.Set(true);
		}

		private void FinishHandler(WrapperCmd<MapOutput> c)
		{
			CommandExecuting.Set(false);
		}

		private void OnCmdRequest(MapCmd c)
		{
		}

		/// <summary>
		/// Stores the reply and forces a refilter, even if the position has not changed since the
		/// last one.
		/// </summary>
		private void OKHandler(WrapperCmd<MapOutput> c)
		{
			_mapCache = c.Dto;

			UpdateVisibleItems(true);
		}

        /// <summary>
        /// A reply that comes back after the user has left Towers mode is ignored, so it cannot
        /// overwrite state.
        /// </summary>
        private void OKTowersHandler(WrapperCmd<MapOutput> c)
		{
			if(GlobalMapState != GlobalMapStates.Towers)
				return;

			// The area overlay only keeps towers held by an alliance with a positive id; with a
			// null LocationNotes list, both tower sets get null.
			var towerLocationNotes =  c.Dto.LocationNotes == null ? null : c.Dto.LocationNotes.Where(ln =>
				ln.MapPos != null && ln.IsTower && ln.OccupantAllianceId != null && ln.OccupantAllianceId > 0
                ).ToList();
				
			TowerLocationsArea.Set(GlobalMapState == GlobalMapStates.Towers ? towerLocationNotes : null);

			// Pins show every positioned tower or wonder, whoever holds it.
			var towerlocationnotespins =  c.Dto.LocationNotes == null ? null : c.Dto.LocationNotes.Where(ln =>
			ln.MapPos != null && (ln.IsTower || ln.IsWonder)).ToList();
			                              
			TowerLocationsPins.Set(towerlocationnotespins);

			if(TowersLocationUpdated!=null)
				TowersLocationUpdated((GetTowersMapCmd)c);
		}

		/// <summary>
		/// A new checker forces a refilter, because sector visibility depends on it; a null checker
		/// leaves the sets as they are.
		/// </summary>
		private void OnVisibilityCheckerOnChange()
		{
			if(VisibilityChecker.Value != null)
				UpdateVisibleItems(true);
		}

		public void OnGoHomeClick()
		{
			MoveMapToPosition(UserPosition, false);
		}

		public void OnGoToDemoUserClick()
		{
			MoveMapToPosition(new MapPosStruct(), false);
		}

		public void OnRadarButtonClick()
		{
			if(!AppModel.IsActive)
				return;
			AppViewModel.Forms.Open(FormType.RadarForm, null);
		}

		public void OnSwitchModeClick()
		{
			InvertMapMode();
		}

		public void OnGoToSectorClick()
		{
			AppModel.ResidentUserContext = null;
			AppViewModel.SceneManager.ReloadSector();
		}

		/// <summary>
		/// Tweens only in Normal mode and within 20 units; at distance 15 it tweens, at 30 it
		/// jumps. In Towers mode the distance is 0 but the tween is still off.
		/// </summary>
		public void OnGoToMapLookAtOwnSector()
		{
			var userPos = new Vector3(UserPosition.Value.X, UserPosition.Value.Y);
			var curPos = new Vector3(CurrentNormalPosition.Value.X, CurrentNormalPosition.Value.Y);

			var distance = GlobalMapState == GlobalMapStates.Normal ? (int)Vector3.Distance(curPos, userPos) : 0;
			MoveMapToPosition(UserPosition, GlobalMapState == GlobalMapStates.Normal && !(distance > 20));
		}

		public void OnGoToEmitterMapCenter()
		{
			MoveMapToPosition(new MapPosStruct(0, 0, 0), false);
		}

		/// <summary>
		/// The mode is switched first, so MoveMapToPosition writes the new mode's position. Going
		/// from Normal to Towers copies CurrentNormalPosition into CurrentEmittersPosition, so the
		/// view opens where the other mode was.
		/// </summary>
		public void InvertMapMode()
		{
			switch(GlobalMapState)
			{
				case GlobalMapStates.Normal:
					GlobalMapState = GlobalMapStates.Towers;
					MoveMapToPosition(CurrentNormalPosition, false);
					break;
				case GlobalMapStates.Towers:
					GlobalMapState = GlobalMapStates.Normal;
					MoveMapToPosition(CurrentEmittersPosition, false);
					break;
				default:
					break;
			}
		}

		/// <summary>
		/// Closes every popup type in the global map list, whether or not it is open.
		/// </summary>
		public void HideAllMenus()
		{
			foreach(var type in PopupTypesHelper.GlobalMapPopupTypes)
				AppViewModel.Popups.Close(type);
		}

		private void GoToPosition(int x, int y)
		{
			MoveMapToPosition(new MapPosStruct{ X =  x, Y =  y }, false);
		}

		/// <summary>
		/// The arrow angle is measured from (0,-1,0), and the cross product's z sign sets its
		/// direction. With current (10,0) and home (0,0), the angle is 90, cross z is -10, so
		/// rotation is +90 and distance 10 is under 12, which hides the arrow.
		/// </summary>
		private void RefreshPosition()
		{
			var userPos = new Vector3(UserPosition.Value.X, UserPosition.Value.Y);
			var curPos = new Vector3(CurrentNormalPosition.Value.X, CurrentNormalPosition.Value.Y);
			var emitterPos = new Vector3(CurrentEmittersPosition.Value.X, CurrentEmittersPosition.Value.Y);
			if(GlobalMapMode.Value == (int) GlobalMapStates.Normal)
			{
				var homeDistance = (int)Vector3.Distance(curPos, userPos);
				HomeDistance.Set(string.Format(Localizer.Instance.Localize("forms-formRadar_grouopRadar_distance"), homeDistance));
				var rotationBasis = new Vector3(0, -1, 0);
				var angle = (int)Vector3.Angle(curPos - userPos, rotationBasis);
				HomeRotation.Set(Vector3.Cross(curPos - userPos, rotationBasis).z > 0 ? -angle : angle);
				HomeArrowVisibility.Set(homeDistance >= 12);
			}
			else
			{
				var homeDistance = (int)Vector3.Distance(emitterPos, userPos);
				HomeDistance.Set(string.Format(Localizer.Instance.Localize("forms-formRadar_grouopRadar_distance"), homeDistance));
				var rotationBasis = new Vector3(0, -1, 0);
				var angle = (int)Vector3.Angle(emitterPos - userPos, rotationBasis);
				HomeRotation.Set(Vector3.Cross(emitterPos - userPos, rotationBasis).z > 0 ? -angle : angle);
				// Towers mode hides the home arrow under 500 units, while Normal mode hides it
				// under 12.
				HomeArrowVisibility.Set(homeDistance >= 500);

				// The emitter arrow points at the map origin and shows only beyond 1000 units.
				var emitterDistance = (int)Vector3.Distance(emitterPos, new Vector3(0,0,0));
				EmitterDistance.Set(string.Format(Localizer.Instance.Localize("forms-formRadar_grouopRadar_distance"), emitterDistance));
				var emitterAngle = (int)Vector3.Angle(emitterPos, rotationBasis);
				EmitterRotation.Set(Vector3.Cross(emitterPos, rotationBasis).z > 0 ? -emitterAngle : emitterAngle);
				EmitterArrowVisibility.Set(emitterDistance > 1000);
			}
			// Not forced, so the sets are refiltered only when the normal position has moved.
			UpdateVisibleItems();
		}

		/// <summary>
		/// Only Sectors are filtered by visibility; the location sets are split by kind alone, and
		/// each note without a MapPos is skipped.
		/// </summary>
		private void UpdateVisibleItems(bool forceUpdate = false)
		{
			// It compares against the normal position in both modes, so moving only the towers
			// position never triggers a refilter here.
			if(forceUpdate || _lastUpdatePos.X != CurrentNormalPosition.GetPos().X || _lastUpdatePos.Y != CurrentNormalPosition.GetPos().Y)
			{
				if(_mapCache == null) return;

				var matrix = LocalPointToWorld.Value();
				Sectors.Set(_mapCache.UserNotes, un => un.MapPos != null && IsVisible(un.MapPos.ToMapPosStruct(), ref matrix));
				Locations.Set(_mapCache.LocationNotes, ln => ln.MapPos != null && ln.IsMine);
				Monsters.Set(_mapCache.LocationNotes, ln => ln.MapPos != null && ln.IsMonster);
				TowerLocations.Set(_mapCache.LocationNotes, ln => ln.MapPos != null && ln.IsTower);
				Wonder.Set(_mapCache.LocationNotes, ln => ln.MapPos != null && ln.IsWonder);
				_lastUpdatePos = CurrentNormalPosition;
			}
		}

		/// <summary>
		/// With no checker it returns false, which empties Sectors on the next refilter.
		/// </summary>
		private bool IsVisible(MapPosStruct mapPos, ref Matrix4x4 matrix)
		{
			if(VisibilityChecker.Value == null) return false;

			_positionCache.SetPosition(mapPos);
			var pos = MapChunksController.GridPositionToLocalPosition(_positionCache, _positionCache.SectorOffset, StaticData.Current.MapData.TileSize, -40.0f);
			
			// w is 1 so the matrix treats the vector as a point and applies its translation.
			pos = matrix * new Vector4(pos.x, pos.y, pos.z, 1f);
			// The rectangle spans -0.1 to 1.1 on each axis, so items a little past the 0 to 1
			// range still count as visible.
			bool result = VisibilityChecker.Value.IsVisible(pos, new Rect(-0.1f, -0.1f, 1.2f, 1.2f));
			return result;
		}
	}
}
