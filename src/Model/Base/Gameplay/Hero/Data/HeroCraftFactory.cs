/*
 * Wraps the hero's current craft order. GetNextEvent reports a craft-finished event stamped with
 * the order's finish time once that time has passed. Update adopts an incoming order and queues
 * CraftingOrderChanged, and CalcHash derives a hash from the order's start time.
 */
using System;
using System.Collections.Generic;
using Assets.Model.Base.Gameplay.Common.SceneObjectTypes;
using Assets.Model.Base.Common.Errors;
using Assets.Model.Base.Gameplay.Common.SceneObjects;
using Assets.Model.Base.Gameplay.Normalization;
using Assets.Model.Base.Gameplay.Static;
using Json;

namespace Assets.Model.Base.Gameplay.Hero.Data
{
  public class HeroCraftFactory : INormalizable, IUpdatable<HeroCraftFactory>
  {
    [Json(IsTransient = false, Name = "co")]
    public CraftOrder CurrentCraftOrder;

    public INEvent GetNextEvent(UserEditContext user, DateTime time)
    {
      if (CurrentCraftOrder != null)
        return CurrentCraftOrder.IsGoingToFinished ? new NEventCraftFinished(CurrentCraftOrder.ConstructionFinishTime.GetValueOrDefault()) : null;

      return null;
    }

    public void Update(UserEditContext user, HeroCraftFactory other)
    {
      // Compares references, so an equal but separately deserialized order still counts as a
      // change and raises the event.
      if (CurrentCraftOrder != other.CurrentCraftOrder)
      {
        CurrentCraftOrder = other.CurrentCraftOrder;
        user.Hero.CraftingOrderChanged.Enqueue();
      }
    }

    public int CalcHash()
    {
      if (CurrentCraftOrder == null)
        return 0;
      return CurrentCraftOrder.ConstructionStartTime.GetHashCode()*397;
    }
  }
}
