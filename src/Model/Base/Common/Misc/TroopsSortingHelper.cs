/*
 * Sorts troop dictionaries, keyed by scene object type with a count, into display buckets: the six
 * combat groups, the three kinds (attacking, defensive, recon), or the types that carry support
 * parameters. Each method builds new dictionaries and leaves its input unchanged.
 * SortTroopsByKindId runs DefineTroopKind once per entry. GetKindIdFilteredTroops works on raw
 * integer type ids, which it resolves through StaticData. GetKindIdTroops picks or joins item
 * contexts that the caller has already split by kind.
 */
using Assets.Model.Base.Gameplay.Common.SceneObjectTypes;
using Assets.Model.Base.Gameplay.Common.SceneObjectTypes.Info;
using Assets.Model.Base.Gameplay.Static;
using Assets.ViewModel.Base.Controls;
using Assets.ViewModel.Base.Forms.TroopsInfo;
using TroopItem = Assets.ViewModel.Base.Forms.TroopsInfo.TroopItem;
using TroopsClassification = Assets.ViewModel.Base.Forms.TroopsInfo.TroopsClassification;
using System.Collections.Generic;
using System.Linq;

namespace Assets.Model.Base.Common.Misc
{
  public static class TroopsSortingHelper
  {
    #region Public Methods

    /// <summary>
    /// Every out dictionary is created before the null check, so callers always get six non-null
    /// buckets, which are empty when troops is null. Each type goes into the bucket of its
    /// TroopsInfo.GroupId. A group and its "2" variant share one bucket, so Infantry and Infantry2
    /// both land in infantryList. A type whose group has no case here appears in no bucket.
    /// </summary>
    public static void FillTroopsGroops(Dictionary<SceneObjectType, TroopsCount> troops,
                                        out Dictionary<SceneObjectType, TroopsCount> infantryList,
                                        out Dictionary<SceneObjectType, TroopsCount> armouredList,
                                        out Dictionary<SceneObjectType, TroopsCount> artilleryList,
                                        out Dictionary<SceneObjectType, TroopsCount> aerospaceList,
                                        out Dictionary<SceneObjectType, TroopsCount> robotsList,
                                        out Dictionary<SceneObjectType, TroopsCount> missilesList)
    {
      infantryList = new Dictionary<SceneObjectType, TroopsCount>();
      armouredList = new Dictionary<SceneObjectType, TroopsCount>();
      artilleryList = new Dictionary<SceneObjectType, TroopsCount>();
      aerospaceList = new Dictionary<SceneObjectType, TroopsCount>();
      robotsList = new Dictionary<SceneObjectType, TroopsCount>();
      missilesList = new Dictionary<SceneObjectType, TroopsCount>();

      if (troops == null)
        return;

      foreach (var pair in troops)
        switch (pair.Key.TroopsInfo.GroupId)
        {
          case TroopsGroupId.Infantry:
          case TroopsGroupId.Infantry2:
            if (!infantryList.ContainsKey(pair.Key))
              infantryList.Add(pair.Key, pair.Value);
            else
              infantryList[pair.Key] += pair.Value;

            break;

          case TroopsGroupId.Armoured:
          case TroopsGroupId.Armoured2:
            if (!armouredList.ContainsKey(pair.Key))
              armouredList.Add(pair.Key, pair.Value);
            else
              armouredList[pair.Key] += pair.Value;

            break;

          case TroopsGroupId.Artillery:
          case TroopsGroupId.Artillery2:
            if (!artilleryList.ContainsKey(pair.Key))
              artilleryList.Add(pair.Key, pair.Value);
            else
              artilleryList[pair.Key] += pair.Value;

            break;
              
          case TroopsGroupId.Aerospace:
          case TroopsGroupId.Aerospace2:
            if (!aerospaceList.ContainsKey(pair.Key))
              aerospaceList.Add(pair.Key, pair.Value);
            else
              aerospaceList[pair.Key] += pair.Value;

            break;
          
          case TroopsGroupId.Robots:
            if (!robotsList.ContainsKey(pair.Key))
              robotsList.Add(pair.Key, pair.Value);
            else
              robotsList[pair.Key] += pair.Value;

            break;

          case TroopsGroupId.Missile:
            if (!missilesList.ContainsKey(pair.Key))
              missilesList.Add(pair.Key, pair.Value);
            else
              missilesList[pair.Key] += pair.Value;
              
            break;
        }
    }

    /// <summary>
    /// Keeps only the types whose TroopsInfo has SupportParameters. For each kept type, the ids
    /// that GetSupportedGroup returns for its kind are appended to supportGroupList. The ids are
    /// not de-duplicated, so two kept types that support the same group add that id twice.
    /// </summary>
    public static Dictionary<SceneObjectType, TroopsCount> GetStrategyTroops(Dictionary<SceneObjectType, TroopsCount> troops, out List<int> supportGroupList)
    {
      var result = new Dictionary<SceneObjectType, TroopsCount>();
      supportGroupList = new List<int>();

      foreach (var troop in troops)
      {
        var parameters = troop.Key.TroopsInfo.SupportParameters;
        if (parameters == null)
          continue;
        
        var groupList = parameters.GetSupportedGroup(troop.Key.TroopsInfo.KindId);
        supportGroupList.AddRange(groupList);
        result.Add(troop.Key, troop.Value);
      }

      return result;
    }

    /// <summary>
    /// Returns null for null input, but an empty dictionary when nothing passes. Ids that
    /// StaticData cannot resolve are always dropped, even when kindId is null. A null kindId keeps
    /// every resolvable entry, and a given kind keeps only entries of that kind.
    /// </summary>
    public static Dictionary<int, long> GetKindIdFilteredTroops(Dictionary<int, long> troops, TroopsKindId? kindId)
    {
      if (troops == null)
        return null;

      var result = new Dictionary<int, long>();
      foreach (var troop in troops)
      {
        var troopType = StaticData.GetObjectType(troop.Key);
        if (troopType == null)
          continue;

        if (kindId != null && troopType.TroopsInfo.KindId != kindId)
          continue;

        result.Add(troop.Key, troop.Value);
      }
      return result;
    }

    /// <summary>
    /// A kind of Attacking, Defensive or Recon returns that context's sequence as it is. A null
    /// kind, or any other value, falls through to a new list that joins all three contexts in the
    /// order attacking, defensive, recon.
    /// </summary>
    public static IEnumerable<TroopItem.TroopItemContext> GetKindIdTroops(TroopsKindId? kindId, TroopsClassification.TroopsKindIdContext attackingTroops, TroopsClassification.TroopsKindIdContext defensiveTroops, TroopsClassification.TroopsKindIdContext reconTroops)
    {
      if (kindId != null)
        switch (kindId.Value)
        {
          case TroopsKindId.Attacking:
            return attackingTroops.KindIdTroops;
          case TroopsKindId.Defensive:
            return defensiveTroops.KindIdTroops;
          case TroopsKindId.Recon:
            return reconTroops.KindIdTroops;
        }

      return attackingTroops.KindIdTroops.Concat(defensiveTroops.KindIdTroops).Concat(reconTroops.KindIdTroops).ToList();
    }

    /// <summary>
    /// All three out dictionaries are always created. With a filter, only the matching one can
    /// receive entries, so Defensive leaves attacking and recon empty.
    /// </summary>
    public static void SortTroopsByKindId(Dictionary<SceneObjectType, TroopsCount> troops, TroopsKindId? filterKindId, out Dictionary<SceneObjectType, TroopsCount> attacking, out Dictionary<SceneObjectType, TroopsCount> defensive, out Dictionary<SceneObjectType, TroopsCount> recon)
    {
      attacking = new Dictionary<SceneObjectType, TroopsCount>();
      defensive = new Dictionary<SceneObjectType, TroopsCount>();
      recon = new Dictionary<SceneObjectType, TroopsCount>();

      foreach (var pair in troops)
        DefineTroopKind(pair.Key, pair.Value, filterKindId, attacking, defensive, recon);
    }

    /// <summary>
    /// The troop goes into the dictionary that matches its own kind, but only when no filter is set
    /// or the filter equals that kind. Kinds other than the three listed are ignored.
    /// Dictionary.Add throws when the type is already present, so callers that reuse the
    /// dictionaries must not pass the same type twice.
    /// </summary>
    public static void DefineTroopKind(SceneObjectType troop, TroopsCount count, TroopsKindId? filterKindId, Dictionary<SceneObjectType, TroopsCount> attacking, Dictionary<SceneObjectType, TroopsCount> defensive, Dictionary<SceneObjectType, TroopsCount> recon)
    {
      switch (troop.TroopsInfo.KindId)
      {
        case TroopsKindId.Attacking:
          if (filterKindId == null || (filterKindId == TroopsKindId.Attacking && filterKindId != null))
            attacking.Add(troop, count);
          break;

        case TroopsKindId.Defensive:
          if (filterKindId == null || (filterKindId == TroopsKindId.Defensive && filterKindId != null))
            defensive.Add(troop, count);
          break;

        case TroopsKindId.Recon:
          if (filterKindId == null || (filterKindId == TroopsKindId.Recon && filterKindId != null))
            recon.Add(troop, count);
          break;
      }
    }
    #endregion Public Methods
  }
}
