/*
 * Carries the loyalty program days and the highest day number, read from JSON keys "p" and "d".
 */
using Assets.Model.Base.Gameplay.LoyalityProgram.Data;
using Json;
using System.Collections.Generic;

namespace Assets.Model.Base.Gameplay.Static.Data {
  public class StaticLoyalityProgramData
  {
    [Json.Json("p")]
    public List<LoyalityProgramDay> LoyalityProgramDays;

    [Json.Json("d")]
    public int MaxLoyalityProgramDay;
  }
}
