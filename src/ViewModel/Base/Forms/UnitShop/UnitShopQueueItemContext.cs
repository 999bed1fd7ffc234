/*
 * Builds the view-model for one training-queue group in the unit shop: the order in progress, its
 * timing and progress, and the orders waiting behind it. Set must be called first, because Refresh
 * reads the group to fetch the first order and the full order list. Refresh caches both and fills
 * the type, progress and waiting list, then calls RefreshOnNormalized, which uses the cached
 * orders to update the time texts. Changes to troop orders or troops, and normalized updates,
 * drive these refreshes.
 */
using System;
using System.Collections.Generic;
using Assets.Model.Base;
using Assets.Model.Base.Common.Misc;
using Assets.Model.Base.Gameplay;
using Assets.Model.Base.Gameplay.Common.SceneObjectTypes.Info;
using Assets.Model.Base.Gameplay.Static;
using Assets.Model.Base.Gameplay.Troops;
using Assets.ViewModel.Base.Common.Contextes;
using Assets.ViewModel.Base.Common.Contextes.Core;
using Assets.ViewModel.Base.Forms.Boost;

namespace Assets.ViewModel.Base.Forms.UnitShop
{
	public class UnitShopQueueItemContext : RefreshableContext
	{
	    public readonly UnitShopInnerQueueItemContext FirstItem = new UnitShopInnerQueueItemContext();
	    public readonly StringProperty GroupIcon = new StringProperty();
	    public readonly StringProperty Name = new StringProperty();
		public readonly StringProperty FirstUnitTypeName = new StringProperty();
		public readonly StringProperty TotalTrainingTime = new StringProperty();
		public readonly StringProperty FirstUnitsTrainingTime = new StringProperty();
		public readonly StringProperty NextUnitTimeLeft = new StringProperty();
		public readonly FloatProperty StartValue = new FloatProperty();
		public readonly FloatProperty LeftTime = new FloatProperty();
		public readonly StringProperty ProgressPercent = new StringProperty();
		public readonly BoolProperty IsActive = new BoolProperty();
		public readonly BoolProperty ProgressIsEmpty = new BoolProperty();
        public readonly Collection<UnitShopInnerQueueItemContext> Queue = new Collection<UnitShopInnerQueueItemContext>();
        public readonly BoolProperty IsQueueEmpty = new BoolProperty();
        public readonly StringProperty QueueTitle = new StringProperty();

        private TroopsQueueGroup _troopsGroup;
	    private TroopsOrder _firstOrder;
        /// <summary>
        /// Both cached order fields are filled by Refresh and read by RefreshOnNormalized, so
        /// timing texts reflect the orders as of the last full refresh.
        /// </summary>
        private TroopsOrder[] _orders;

	    public UnitShopQueueItemContext()
	    {
		}

        public void Set(TroopsQueueGroup group)
        {
            _troopsGroup = group;
            Name.Set(_troopsGroup.GetName());
            GroupIcon.Set(_troopsGroup.ToSprite());
        }
	    
        protected override void Subscribe(UserReadContext user)
        {
            Subscriber.Enable<TroopsOrder>(user.Troops.Factory.OnTroopsOrderChanged);
			Subscriber.Enable<Assets.Model.Base.Gameplay.Troops.Troops>(user.Troops.OnTroopsChanged);

			Subscriber.EnableOnNormalized(user);
		}

		protected override void RefreshOnNormalized(UserReadContext user)
		{
			IsActive.Set(_firstOrder != null);
            // With no order in progress the card is inactive and the time texts keep their earlier
            // values.
            if (_firstOrder == null)
            {
                return;
            }
			var timeToNext = user.Troops.Factory.GetOrderTotalTimeLeft(_firstOrder);

			// One second or less left, or no known time, counts as finished: the progress bar is
			// hidden and shown as 100%.
			if (timeToNext.HasValue && timeToNext.Value.TotalSeconds > 1)
			{
				ProgressIsEmpty.Set(false);

				string strFormat = Localization.Get("forms-formUnitShop_doneAfter_time"); 
				string sDateTimeString = DateFormatHelper.GetDateTimeString(timeToNext.Value, DateFormatModes.Short);
				// Adds the remaining time to the local clock to show the moment training ends.
				string sFormatted = DateTime.Now.Add(timeToNext.Value).ToString("HH:mm:ss");
				FirstUnitsTrainingTime.Set(string.Format(strFormat, sDateTimeString, sFormatted));
                
                var totalTime = new TimeSpan();

                // Sums the time left of every order in the group, including the first; orders with
                // no known time add nothing.
                foreach (var order in _orders)
                {
                    var time = user.Troops.Factory.GetOrderTotalTimeLeft(order);
                    if (time.HasValue)
                    {
                        totalTime += time.Value;
                    }
                }

                TotalTrainingTime.Set(DateFormatHelper.GetDateTimeString(totalTime, DateFormatModes.WithoutSeconds));

                int GetProgress = user.Troops.Factory.GetFirstUnitProgress(_firstOrder);
                ProgressPercent.Set(GetProgress + "%");
			}
			else
			{
			    NextUnitTimeLeft.Set(string.Empty);
				ProgressIsEmpty.Set(true);
				ProgressPercent.Set("100%");
			}
		}
	    
		protected override void Refresh(UserReadContext user)
		{
            _firstOrder = _troopsGroup.GetFirstOrder(user);
            _orders = _troopsGroup.GetOrders(user);
			IsActive.Set(_firstOrder != null);

            if (_firstOrder == null)
            {
                return;
            }

		    var type = StaticData.GetObjectType(_firstOrder.TypeId);
            
            FirstUnitTypeName.Set((string)type.Name);
            FirstItem.Set(type, _firstOrder, true);

			var timeLeft = user.Troops.Factory.GetFirstUnitTimeLeft(_firstOrder);
            var percentage = user.Troops.Factory.GetFirstUnitProgress(_firstOrder);

            LeftTime.Set((float)timeLeft.TotalSeconds);
			// Progress arrives as a whole percentage and is scaled to 0–1 for the progress start
			// value.
			StartValue.Set(percentage / 100f);

		    Queue.Set(GetOrdersContextsWithoutFirst(_orders));
            // One order means nothing is waiting behind the first, so the empty-queue title is
            // shown.
            QueueTitle.SetLocalizedValue(_orders.Length > 1 ? "forms-formUnitShop_waiting" : "forms-formUnitShop_emptyQueue");
            IsQueueEmpty.Set(_orders.Length <= 1);

            RefreshOnNormalized(user);
        }
	    
		public void OnBoostClick()
		{
            // The boost popup is only opened while the application model is active.
            if (!AppModel.IsActive)
            {
		        return;
            }
			AppViewModel.OverlayForms.Open(PopupType.BoostPopup, new BoostContext.State(FirstItem.Order));
		}

	    /// <summary>
	    /// Turns orders after the first into list items, joining runs of consecutive orders of the
	    /// same type into one item with summed counts. For example, orders of types A, B, B, C, B
	    /// give three items: B with both B counts, C, and B.
	    /// </summary>
	    private IEnumerable<UnitShopInnerQueueItemContext> GetOrdersContextsWithoutFirst(IList<TroopsOrder> orders)
	    {
	        var result = new List<UnitShopInnerQueueItemContext>();
	        UnitShopInnerQueueItemContext lastQueue = null;

	        for (var index = 1; index < orders.Count; index++)
	        {
	            // A type change closes the current item so a new one starts below.
	            if (lastQueue != null && lastQueue.TroopType.Value.Id != orders[index].TypeId)
	            {
	                result.Add(lastQueue);
	                lastQueue = null;
	            }

	            if (lastQueue == null)
	            {
	                lastQueue = new UnitShopInnerQueueItemContext();
	                lastQueue.Set(StaticData.GetObjectType(orders[index].TypeId), orders[index]);
	            }
	            else
	            {
	                lastQueue.AddCount(orders[index].TotalCount);
	            }
	        }

	        if (lastQueue != null)
	        {
	            result.Add(lastQueue);
	        }

	        return result;
	    }
	}
}
