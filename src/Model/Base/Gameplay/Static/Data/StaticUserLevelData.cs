using Json;
using System.Collections.Generic;

namespace Assets.Model.Base.Gameplay.Static.Data {
  /// <summary>
  /// The points awarded toward player levels. The initializer values stay in place only when the
  /// server omits a key.
  /// </summary>
  public class StaticUserLevelData
  {
    [Json.Json("t")]
    public int TechnologyLearnedPoints = 20;
 
    [Json.Json("td")]
    public int TechnologyWithDrawingsLearnedPoints = 50;
 
    [Json.Json("tu")]
    public int TechnologyUpgradePoints = 50;
 
    [Json.Json("bf")]
    public int BuildingFunctionalPoints = 50; 
 
    [Json.Json("bfu")]
    public int BuildingFunctionalUpgradePoints = 50; 
 
    /// <summary>
    /// The points needed for each level.
    /// </summary>
    [Json.Json("p")]
    public int[] PointsForLevel;
 
    /// <summary>
    /// The gold money reward for a level-up.
    /// </summary>
    [Json.Json("g")]
    public int GoldMoneyForLevelUp;

    /// <summary>
    /// Карта с количеством открываемых опыта за открытие Диалога 'Добавить Кристаллы энергии'
    /// Где ключ - номер диалога.
    /// </summary>
    [Json.Json("cl")]
    public Dictionary<int, int> CrystalsForLevel;   

    /// <summary>
    /// Карта с количеством очков опыта за открытие Диалога 'Мобилизировать войска' 
    /// Где ключ - номер диалога.
    /// </summary>
    [Json.Json("m")]
    public Dictionary<int, int> MobilizersForLevel;
  }
}
