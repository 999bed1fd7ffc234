namespace Assets.ViewModel.Base.Controls.MainScene.Map
{
	using Assets.Model.Base;
	using Assets.Model.Base.Gameplay;
	using Assets.Model.Base.Gameplay.Units;
	using Assets.ViewModel.Base.Common.Contextes;
	using Assets.ViewModel.Base.Common.Contextes.Core;
	using Assets.ViewModel.Base.Forms.GlobalMapMenu;
	
	/// <summary>
	/// A moving unit on the global map: where it flies from and to, how long the flight takes and
	/// how much of it is done. Keyed by the unit's combined id as it was when set, the key its set
	/// keeps it under, though the id changes once the server gives the unit its id.
	/// </summary>
	public class GlobalMapUnitContext : global::Assets.ViewModel.Base.Controls.MainScene.Map.GlobalMapItemContext, IKeyAdapter, ISettableContext<Unit>
	{
		public readonly MapPosProperty From = new MapPosProperty();
		public readonly MapPosProperty To = new MapPosProperty();
		public readonly BoolProperty IsShadow = new BoolProperty();
		public readonly FloatProperty MovingTime = new FloatProperty();
		public readonly FloatProperty AlreadyMoved = new FloatProperty();
		/// <summary>
		/// Written by the view: the stage of the flight animation.
		/// </summary>
		public readonly IntProperty StateId = new IntProperty();
		public readonly BoolProperty AnimationEnabled = new BoolProperty(true);
		public readonly Property<GlobalMapUnitType> UnitType = new Property<GlobalMapUnitType>();
		
		private Unit _unit;
		private long _key = -1;
		
		public long Key
		{
			get
			{
				return this._key;
			}
		}
		
		/// <summary>
		/// Units change in place, so every set refreshes, even with the same instance.
		/// </summary>
		public void Set(Unit value)
		{
			this._unit = value;
			this._key = value != null ? value.GetCombinedId() : -1;
			this.MarkAsDirty();
		}
		
		public GlobalMapUnitType GetRefreshedUnitType()
		{
			if (this._unit != null)
			{
				this.UnitType.Set(this._unit.FromUnit());
			}
			return this.UnitType.Value;
		}
		
		protected override void OnRefresh(UserReadContext user)
		{
			if (this._unit == null)
			{
				return;
			}
			
			// A unit on its way back flies from its target home.
			var back = this._unit.StateMovingBack != null;
			var from = back ? this._unit.TargetMapPos : this._unit.OwnerMapPos;
			var to = back ? this._unit.OwnerMapPos : this._unit.TargetMapPos;
			if (from != null)
			{
				this.From.Set(from, 0);
				this.Position.Set(from, 0);
				this.OriginalPosition.Set(from, 0);
			}
			if (to != null)
			{
				this.To.Set(to, 0);
			}
			
			this.IsShadow.Set(this._unit.TroopsPayload != null && this._unit.TroopsPayload.IsShadow);
			this.GetRefreshedUnitType();
			
			var travelTime = this._unit.TravelTime;
			var leftTime = this._unit.LeftTime;
			this.MovingTime.Set(travelTime.HasValue ? (float) travelTime.Value.TotalSeconds : 0f);
			this.AlreadyMoved.Set(travelTime.HasValue && leftTime.HasValue
				? (float) System.Math.Max(0, (travelTime.Value - leftTime.Value).TotalSeconds)
				: 0f);
		}
		
		public override void OpenMenu()
		{
			if (this._unit == null)
			{
				return;
			}
			
			if (this._unit.IsExtUnit)
			{
				AppViewModel.Popups.Open(PopupType.GlobalMapExtUnitMenuPopup, new GlobalMapExtUnitMenuContext.State { UnitEntityId = this._unit.EntityId.Value });
			}
			else
			{
				AppViewModel.Popups.Open(PopupType.GlobalMapUnitMenuPopup, new GlobalMapUnitMenuContext.State(this._unit, this._unit.UnitId, this._unit.OwnerUserId, this._unit.TargetUserId));
			}
		}
		
		public override bool EqualsData(global::Assets.ViewModel.Base.Controls.MainScene.Map.GlobalMapItemContext other)
		{
			var unitContext = other as global::Assets.ViewModel.Base.Controls.MainScene.Map.GlobalMapUnitContext;
			return unitContext != null && unitContext.Key == this.Key;
		}
	}
}
