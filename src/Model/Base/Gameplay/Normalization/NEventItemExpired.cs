/*
 * When its time is reached during normalization, removes the user's active item with the stored
 * type id.
 */
using System;

namespace Assets.Model.Base.Gameplay.Normalization
{
    public class NEventItemExpired : NEvent
    {
        private readonly int ItemTypeId;

        public NEventItemExpired(DateTime time, int itemTypeId) 
            : base(time)
        {
            ItemTypeId = itemTypeId;
        }

        protected override void PostProcess(UserEditContext cx, DateTime fromTime)
        {
            cx.Items.RemoveActiveItem(ItemTypeId);
        }
    }
}
