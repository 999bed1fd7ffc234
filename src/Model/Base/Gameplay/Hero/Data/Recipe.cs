/*
 * Static crafting recipe read from JSON under short keys: the affected item kind, the item it
 * applies to, the required materials list, the craft time and the craft price.
 */
using System;
using System.Collections.Generic;
using Json;

namespace Assets.Model.Base.Gameplay.Hero.Data
{
  public class Recipe
  {
    [Json(IsTransient = false, Name = "i")]
    public int TypeId;

    [Json(IsTransient = false, Name = "ik")]
    public HeroItemKindId AffectedItemKind;

    [Json(IsTransient = false, Name = "hi")]
    public int ApplicableToItemId;

    [Json(IsTransient = false, Name = "rm")]
    public List<int> RequiredMaterials;

    [Json(IsTransient = false, Name = "ct")]
    public TimeSpan CraftTime;

    [Json(IsTransient = false, Name = "p")]
    public Common.Resources CraftPrice;
  }
}
