/*
 * Maps trophy and VIP reward values to their enum members and builds display text for trophies.
 * The VIP lookups scan fixed tables whose positions match the order of VipActivatorType and
 * VipPointsType, so a matching table index is cast straight to the enum. Names and descriptions
 * come from StaticData and the Localizer.
 */
namespace Assets.Model.Base.Common.Misc
{
  using System.Globalization;
  using System.Linq;
  using Model.Base.Common.Localization;
  using Model.Base.Gameplay.Static;
  using System.Collections.Generic;

  /// <summary>
  /// Содержит дополнительные методы для работы с трофеями.
  /// </summary>
  public static class TrophyHelper
  {
    /// <summary>
    /// Типы трофеев.
    /// </summary>
    public enum Types
    {
      Resources = 0,

      Experience = 1,

      Troops = 2, 

      Item = 3,
      
      Crystals = 4,

      GlobalQuestBonus = 5,
      
      Antifact = 6,
      
      Antigen = 7,
      
      Material = 8,
      
      HeroExperience = 9,

      Silver = 10
    }

    public enum RatingTypes
    {
      RatingPointsAttacker,
      RatingPointsDefender,
      RatingPointsRobber,
      RatingPointsRaids
    }

    /// <summary>
    /// Типы VIP-активатора.
    /// </summary>
    public enum VipActivatorType
    {
      HalfAnHour,
      OneHour,
      OneDay,
      Twodays,
      SevenDays,
      Thirtydays
    }

    /// <summary>
    /// Типы очков.
    /// </summary>
    public enum VipPointsType
    {
      Five,
      Twenty,
      Forty,
      SeventyFive,
      OneHundred,
      OneHundredFifty,
      SixHundreds
    }
    
    #region Fields


    /// <summary>
    /// Длительности VIP-активаторов в минутах.
    /// </summary>
    private static readonly int[] VipActivatorDuration =
      {
        30, 60, 24 * 60, 2 * 24 * 60, 7 * 24 * 60, 30 * 24 * 60
      };

    /// <summary>
    /// Количество очков.
    /// </summary>
    private static readonly int[] VipPoints =
      {
               5, 20, 40, 75, 100, 150, 600
      };    

    /// <summary>
    /// Описание трофеев
    /// </summary>
    private static readonly Dictionary<int, string> RaitingDescriptions = new Dictionary<int, string>
      {
        {(int) RatingTypes.RatingPointsAttacker, "trophyItems-description-ratingPointsAttacker"},
        {(int) RatingTypes.RatingPointsDefender, "trophyItems-description-ratingPointsDefender"},
        {(int) RatingTypes.RatingPointsRaids, "trophyItems-description-ratingPointsRaids"},
        {(int) RatingTypes.RatingPointsRobber, "trophyItems-description-ratingPointsRobber"},
      }; 
    #endregion Fields

    #region Public Methods

    /// <summary>
    /// Получает тип активатора VIP-аккаунта.
    /// </summary>
    /// <param name="duration">Длина активатора в секундах.</param>
    /// <returns>
    /// Тип активатора.
    /// </returns>
    public static VipActivatorType GetVipActivatorType(int duration)
    {
      // Each table entry is in minutes and is converted to seconds before the comparison. For
      // example, 3600 matches the 60-minute entry at index 1 and gives OneHour. A duration that
      // matches no entry falls back to index 0, which is HalfAnHour.
      int result = 0;
      foreach (var pair in VipActivatorDuration.Select((value, index) => new IndexValuePair<int, int>(index, value)))
      {
        var diff = (int)new System.TimeSpan(0, pair.Value, 0).TotalSeconds;
        if (duration != diff)
          continue;

        return (VipActivatorType) pair.Index;
      }

      return (VipActivatorType) result;
    }
    
    /// <summary>
    /// Получает тип очков.
    /// </summary>
    /// <param name="points">Кол-во очков.</param>
    /// <returns>
    /// Тип очков.
    /// </returns>
    public static VipPointsType GetVipPointsType(int points)
    {
      // The loop does not stop at a match, so the last equal entry would win. A value that is not
      // in the table yields index 0, which is Five. For example, 150 gives index 5,
      // OneHundredFifty.
      var result = 0;
      foreach (var pair in VipPoints.Select((value, index) => new IndexValuePair<int, int>(index, value)))
      {
        if (points != pair.Value)
          continue;

        result = pair.Index;
      }

      return (VipPointsType) result;
    }


    /// <summary>
    /// Формирует отображаемое имя трофея.
    /// </summary>
    /// <param name="type">Тип трофея.</param>
    /// <param name="id">Идентификатор.</param>
    /// <param name="count">Количество трофеев.</param>
    /// <returns>Отображаемое имя.</returns>
    public static string SetName(Types type, int? id, double count)
    {
      // A troop trophy with an id is formatted as "name: count" through string.Format, which uses
      // the current culture. Experience and resources give only the count in invariant culture, so
      // 1.5 becomes "1.5". Every other case, including troops without an id, gives an empty
      // string.
      switch (type)
      {
        case Types.Troops:
          if (id != null)
          {
            var name = StaticData.GetObjectType(id.Value).Name;
            return string.Format("{0}: {1}", name, count);
          }

          break;
        case Types.Experience:
        case Types.Resources:
          return count.ToString(CultureInfo.InvariantCulture);
      }

      return string.Empty;
    }

    public static int GetTroopKingId(int id)
    {
      // Returns 0 when the id is unknown or the type has no TroopsInfo. Otherwise the kind enum is
      // returned as its integer value.
      var troopType = StaticData.GetObjectType(id);
      if (troopType == null || troopType.TroopsInfo == null)
        return 0;

      return (int) troopType.TroopsInfo.KindId;
    }

    public static string GetPopupDescription(RatingTypes type)
    {
      // Gives an empty string for a rating type that has no key in the table, instead of throwing.
      return RaitingDescriptions.ContainsKey((int)type) ? Localizer.Instance.Localize(RaitingDescriptions[(int)type]) : string.Empty;
    }

    #endregion Public Methods
  }
}
