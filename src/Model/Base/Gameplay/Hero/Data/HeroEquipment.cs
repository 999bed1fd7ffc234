/*
 * Models the hero's equipment as a list of slots indexed by position, each accepting one item kind
 * and possibly disabled. PutItem, GetItemBySlot and RemoveItem all resolve the slot through
 * GetSlot, which throws a ClientLogicException for an out-of-range index or an inactive slot.
 * GetItemByObjectId searches only active slots and returns null when none holds the item.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Assets.Model.Base.Common.Errors;
using Assets.Model.Base.Gameplay.Static;
using Json;

namespace Assets.Model.Base.Gameplay.Hero.Data
{
  public class HeroEquipmentSlot
  {
    [Json(IsTransient = false, Name = "k")]
    public HeroItemKindId SupportedItemKind;

    [Json(IsTransient = false, Name = "i")]
    public HeroItemObject Item;

    [Json(IsTransient = false, Name = "a")]
    public bool IsActive;
  }

  public class HeroEquipment
  {
    [Json(IsTransient = false, Name = "e")]
    public List<HeroEquipmentSlot> EquipmentSlots;

    public void PutItem(int slotId, HeroItemObject itemObj)
    {
      HeroEquipmentSlot slot = GetSlot(slotId);
      HeroItemKindId itemKind = itemObj.Type.KindId;
      // PutItem overwrites any item already in the slot without returning it.
      if (slot.SupportedItemKind != itemKind)
        throw new ClientLogicException(ErrorCode.Hero_Equipment_InvalidKindIdForSlot,
          String.Format("Invalid kind ({0}) id for slot {1}", itemKind, slotId));

      slot.Item = itemObj;
    }

    public HeroItemObject GetItemBySlot(int slotId)
    {
      return GetSlot(slotId).Item;
    }

    public HeroItemObject GetItemByObjectId(long itemObjId)
    {
      var slot = EquipmentSlots.FirstOrDefault(s => s.IsActive && s.Item != null && s.Item.Id == itemObjId);
      return slot == null ? null : slot.Item;
    }

    private HeroEquipmentSlot GetSlot(int slotId)
    {
      // The range check comes first, so the list is indexed only with a valid position.
      if (slotId < 0 || slotId >= EquipmentSlots.Count)
        throw new ClientLogicException(ErrorCode.Hero_Equipment_SlotIndexIsOutOfRange, "Slot index is out of range");

      HeroEquipmentSlot slot = EquipmentSlots[slotId];
      if (!slot.IsActive)
        throw new ClientLogicException(ErrorCode.Hero_Equipment_SlotIsDisabled, "Slot disabled");
      return slot;
    }

    public void RemoveItem(int slotId)
    {
      var slot = GetSlot(slotId);
      slot.Item = null;
    }
  }
}
