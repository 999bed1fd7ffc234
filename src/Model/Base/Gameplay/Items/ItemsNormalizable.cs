/*
 * Lazily created singleton that finds expired active items and reports them as NEventItemExpired
 * events. GetNextEvent passes the query time by ref so that the event carries the chosen item's
 * finish time instead of the query time.
 */
using Assets.Model.Base.Gameplay.Items.Data;
using Assets.Model.Base.Gameplay.Normalization;
using System;
using System.Collections.Generic;

namespace Assets.Model.Base.Gameplay.Items
{
    public class ItemsNormalizable : INormalizable
    {
        private static readonly object SyncObj = new object();
        private static ItemsNormalizable _instance;
        /// <summary>
        /// Double-checked locking: the outer null check skips the lock once the instance exists,
        /// and the inner check stops two threads from both creating it.
        /// </summary>
        public static ItemsNormalizable Instance
        {
            get
            {
                if (_instance == null)
                {
                    lock (SyncObj)
                    {
                        if (_instance == null)
                        {
                            _instance = new ItemsNormalizable();
                        }
                    }
                }
                return _instance;
            }
        }

        public INEvent GetNextEvent(UserEditContext user, DateTime time)
        {
            var item = GetNextExpiredActiveItem(user.Items.ActiveItems, ref time);
            return item == null ? null : new NEventItemExpired(time, item.Id);
        }

        /// <summary>
        /// Each match lowers time to its FinishesAt, so later items must finish no later than that.
        /// The result is the earliest finish at or before the original time, and on ties the last
        /// such item in the sequence wins. Example: with time 10:00 and finishes at 9:00, 8:00 and
        /// 9:30, the result is the 8:00 item. Items with no FinishesAt are skipped, and an empty or
        /// null sequence gives null.
        /// </summary>
        private ItemObject GetNextExpiredActiveItem(IEnumerable<ItemObject> activeItems, ref DateTime time)
        {
            if (activeItems == null)
                return null;
            ItemObject item = null;
            foreach (var activeItem in activeItems)
            {
                if(!activeItem.FinishesAt.HasValue || activeItem.FinishesAt.Value > time)
                    continue;
                time = activeItem.FinishesAt.GetValueOrDefault();
                item = activeItem;
            }
            return item;
        }
    }
}
