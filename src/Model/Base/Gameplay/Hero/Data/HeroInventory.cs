/*
 * Stores the hero's item list together with inventory limits and counters for the next sorting and
 * item ids. It also defines the item object, which resolves its static type lazily and prices
 * repairs by missing durability. The add, find and remove methods work on the list directly and do
 * not consult the limits.
 */
using System;
using System.Collections.Generic;
using Assets.Model.Base.Common.Errors;
using Assets.Model.Base.Gameplay.Common.SceneObjectTypes.Info;
using Assets.Model.Base.Gameplay.Static;
using Json;

namespace Assets.Model.Base.Gameplay.Hero.Data
{
  public class HeroInventory
  {
    [Json(IsTransient = false, Name = "i")]
    public List<HeroItemObject> HeroItems;

    [Json(IsTransient = false, Name = "is")]
    public int ItemsInventoryLimit;

    [Json(IsTransient = false, Name = "ws")]
    public int WeaponsInventoryLimit;

    [Json(IsTransient = false, Name = "si")]
    public int NextSortingId;

    [Json(IsTransient = false, Name = "ii")]
    public int NextItemId;

    public void PutHeroItem(HeroItemObject item)
    {
      HeroItems.Add(item);
    }

    public HeroItemObject GetHeroItemByObjectId(long itemObjectId)
    {
      // Returns the first match, or null when nothing matches.
      return HeroItems.Find(i => i.Id == itemObjectId);
    }

    public HeroItemObject GetHeroItemByTypeId(long itemTypeId)
    {
      return HeroItems.Find(i => i.TypeId == itemTypeId);
    }

    public void RemoveHeroItem(HeroItemObject item)
    {
      HeroItems.Remove(item);
    }
  }

  public class HeroItemObject
  {
    [Json(IsTransient = false, Name = "i")]
    public long Id;

    [Json(IsTransient = false, Name = "s")]
    public int SortingId;

    [Json(IsTransient = false, Name = "t")]
    public int TypeId;

    [Json(IsTransient = false, Name = "d")]
    public int Durability;

    [Json(IsTransient = false, Name = "g")]
    public ItemGradeId CurrentGrade;

    [JsonSkip]
    HeroItemType _type;

    [JsonSkip]
    public HeroItemType Type
    {
      // Looked up from static data on first access and then cached; a null result is looked up
      // again on the next access.
      get { return _type ?? (_type = StaticData.Current.HeroData.GetHeroItem(TypeId)); }
    }

    [JsonSkip]
    public int MaxDurability
    {
      get
      {
        return 100;
      }
    }

    public Common.Resources GetRepairPrice()
    {
      var result = Type.GetGradeInfo(CurrentGrade).RepairPrice.Clone();
      // The price scales with missing durability: at durability 40 of 100, the cloned grade repair
      // price is scaled by 0.6.
      result.Scale(1 - (double) Durability/MaxDurability);
      return result;
    }

    public void Repair()
    {
      Durability = MaxDurability;
    }
  }
}
