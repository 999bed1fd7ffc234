/*
 * Static per-level hero data read from JSON: the experience total for the level, skill points,
 * squad size, energy capacity and regeneration, and the silver and gold resurrection prices.
 */
using Json;

namespace Assets.Model.Base.Gameplay.Hero.Data
{
  public class HeroLevelInfo
  {
    [Json(IsTransient = false, Name = "l")]
    public int Level;

    [Json(IsTransient = false, Name = "ep")]
    public int ExperiencePointsTotal;

    [Json(IsTransient = false, Name = "sp")]
    public int SkillPoints;

    [Json(IsTransient = false, Name = "sq")]
    public int SquadSize;

    [Json(IsTransient = false, Name = "ec")]
    public int EnergyCapacityLimit;

    [Json(IsTransient = false, Name = "er")]
    public int EnergyRegenerationValue;

    [Json(IsTransient = false, Name = "rb")]
    public int ResurrectionSilverPrice;

    [Json(IsTransient = false, Name = "rg")]
    public int ResurrectionGoldPrice;
  }
}
