/*
 * Sets a badge flag on one hero equipment slot to show that an empty slot has something available
 * to equip.
 */
using System.Linq;
using Assets.Model.Base;
using Assets.Model.Base.Gameplay;
using Assets.Model.Base.Gameplay.Hero.Data;
using Assets.ViewModel.Base.Common.Contextes.Core;

namespace Assets.ViewModel.Base.Forms.Hero
{
    public class MyHeroTabEquipmentSlotContext : HeroEquipmentSlotContext
    {
        public readonly BoolProperty NeedToShowBadge = new BoolProperty();


        public void UpdateBadge(UserReadContext user)
        {
            var equipSlot = user.Hero.Equipment.EquipmentSlots[(int)Slot];

            if (equipSlot == null)
                return;

            var items = user.Hero.HeroItems.Where(i => i.Type.KindId == equipSlot.SupportedItemKind);

            // The badge shows only on an active, empty slot when the hero owns at least one item
            // of the slot's supported kind. A null slot returns early and leaves the badge as it
            // was.
            NeedToShowBadge.Set(equipSlot.IsActive && equipSlot.Item == null && items.AotAny());
        }
    }
}
