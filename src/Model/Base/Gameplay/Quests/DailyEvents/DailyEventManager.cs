/*
 * Keeps the current daily-event data received from the server and exposes its per-event
 * coefficients to pricing, discount and troop-stat code. Data is replaced only when the incoming
 * hash differs. Each replacement enqueues OnDailyEventsChanged, which is also the event this class
 * reports as an effects producer. Coefficients act as percentages: scaling multiplies by Coef/100,
 * and a missing or zero coefficient leaves values unchanged.
 */
using System;
using System.Collections.Generic;
using Assets.Model.Base.Common.Events;
using Assets.Model.Base.Gameplay.Common;
using Assets.Model.Base.Gameplay.Common.SceneObjects;
using Assets.Model.Base.Gameplay.Common.SceneObjectTypes;
using Assets.Model.Base.Gameplay.EntityEffects;
using Assets.Model.Base.Gameplay.EntityEffects.Data;
using Assets.Model.Base.Gameplay.Quests.DailyEvents.Data;

namespace Assets.Model.Base.Gameplay.Quests.DailyEvents
{
	public class DailyEventManager : IEntityEffectsProducer
	{
		private DailyEventData _data = new DailyEventData();

		public UserEvent OnDailyEventsChanged = new UserEvent("DailyEventManager.OnDailyEventsChanged");

		public int HashCode
		{
			get { return this._data.Hash; }
		}

		/// <summary>
		/// Null input or an equal hash keeps the current data and raises no event. Otherwise the
		/// incoming object itself becomes the stored data.
		/// </summary>
		public void UpdateDailyEventData(DailyEventData serverData)
		{
			if (serverData == null || this.HashCode == serverData.Hash)
			{
				return;
			}
			this._data = serverData;
			this.OnDailyEventsChanged.Enqueue();
		}

		/// <summary>
		/// Consults only the black-market custom consumables discount. It returns false with coef 0
		/// when that event is absent or does not list the id.
		/// </summary>
		public bool TryGetCoefForAffectedId(int affectedId, out int coef)
		{
			coef = 0;
			DailyEventContentData data;
			if (!this._data.Content.TryGetValue(DailyEventContentId.BlackMarketCustomConsumablesDiscount, out data) || !data.AffectedIds.Contains(affectedId))
			{
				return false;
			}
			coef = data.Coef;
			return true;
		}

		/// <summary>
		/// An absent event returns 0, the same as an event whose coefficient is zero.
		/// </summary>
		public int GetEventCoef(DailyEventContentId source)
		{
			DailyEventContentData data;
			if (this._data.Content.TryGetValue(source, out data))
			{
				return data.Coef;
			}
			return 0;
		}

		public Assets.Model.Base.Gameplay.Common.Resources ScaleForEvent(DailyEventContentId source, Assets.Model.Base.Gameplay.Common.Resources price)
		{
			var data = this._data;
			DailyEventContentData eventData;
			if (!data.Content.TryGetValue(source, out eventData) || eventData.Coef == 0)
			{
				return price;
			}
			// Cloning first leaves the caller's price untouched. For example, Coef 80 on 125 gold
			// gives 100.
			price = price.Clone();
			price.Scale(eventData.Coef / 100.0);
			// Gold is rounded on its own with midpoint values going away from zero, so 12.5
			// becomes 13; Round then handles the rest of the price.
			price.GoldMoney = System.Math.Round(price.GoldMoney, System.MidpointRounding.AwayFromZero);
			price.Round();
			return price;
		}

		public double ScaleForEvent(DailyEventContentId source, double value)
		{
			var data = this._data;
			DailyEventContentData eventData;
			if (!data.Content.TryGetValue(source, out eventData) || eventData.Coef == 0)
			{
				return value;
			}
			// For example, value 60 with Coef 150 gives 90; unlike the Resources overload, no
			// rounding is applied.
			return value * (eventData.Coef / 100.0);
		}

		public void GetProducerUpdatedEvents(out List<UserEvent> events, out List<UserEvent<SceneObject>> eventsSo)
		{
			events = new List<UserEvent> { this.OnDailyEventsChanged };
			eventsSo = null;
		}

		/// <summary>
		/// Maps four troop stats to their daily-event kinds; any other stat yields null rather than
		/// an empty list.
		/// </summary>
		public IEnumerable<EntityStatEffect> ProduceTroopEffects(EntityStatKindId stat, SceneObjectType sot)
		{
			switch (stat)
			{
				case EntityStatKindId.TroopsSpeed: return ProduceTroopStatEffects(stat, DailyEventContentId.TroopsMovementSpeed);
				case EntityStatKindId.TroopsTrainingTime: return ProduceTroopStatEffects(stat, DailyEventContentId.TroopsConstructionSpeed);
				case EntityStatKindId.TroopsResourcesCapacity: return ProduceTroopStatEffects(stat, DailyEventContentId.TroopsCapacity);
				case EntityStatKindId.TroopsShopCost: return ProduceTroopStatEffects(stat, DailyEventContentId.ShopTroopsDiscount);
			}

			return null;
		}

		/// <summary>
		/// Daily events contribute no sector effects.
		/// </summary>
		public IEnumerable<EntityStatEffect> ProduceSectorEffects(EntityStatKindId stat)
		{
			return null;
		}

		private List<EntityStatEffect> ProduceTroopStatEffects(EntityStatKindId stat, DailyEventContentId eventKind)
		{
			var p = this._data;
			var effects = new List<EntityStatEffect>();
			foreach (var kvp in p.Content)
			{
				// Content is keyed by event kind, so at most one effect is produced. It carries
				// the coefficient as its value and the event's Until time as its expiry, and zero
				// coefficients are skipped.
				if (kvp.Key == eventKind && Math.Abs(kvp.Value.Coef) > 0)
				{
					effects.Add(new EntityStatEffect
					{
						Source = EffectSourceKindId.DailyEvent,
						SourceTypeId = kvp.Value.PrototypeId,
						Value = kvp.Value.Coef,
						ExpiresOn = kvp.Value.Until,
					});
				}
			}
			return effects;
		}

		/// <summary>
		/// Checks only for the key, so an event with a zero coefficient still counts as existing.
		/// </summary>
		public bool ExistEvent(DailyEventContentId source)
		{
			var data = this._data;
			return data.Content.ContainsKey(source);
		}
	}
}
