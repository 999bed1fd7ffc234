/*
 * Maps each material type id to an integer array, serialized under key "m".
 */
using System.Collections.Generic;
using Json;

namespace Assets.Model.Base.Gameplay.Hero.Data
{
  public class HeroMaterials
  {
    [Json(IsTransient = false, Name = "m")]
    public Dictionary<int, int[]> MaterialGradesByType;
  }
}
