/*
 * Holds one crafting order: its recipe, price, item grade, chosen material grades per material
 * type, construction times and an optional extra probability coefficient, with two status checks
 * derived from the finish time.
 */
using System;
using System.Collections.Generic;
using Json;

namespace Assets.Model.Base.Gameplay.Hero.Data
{
  public class CraftOrder
  {
    [Json(IsTransient = false, Name = "r")]
    public int RecipeId;

    [Json(IsTransient = false, Name = "c")]
    public Common.Resources Price;

    [Json(IsTransient = false, Name = "g")] 
    public ItemGradeId ItemGrade;

    [Json(IsTransient = false, Name = "m")]
    public Dictionary<int, List<int>> SelectedMaterialGradesByType;
    
    [Json(IsTransient = false, Name = "s")]
    public DateTime? ConstructionStartTime;

    [Json(IsTransient = false, Name = "f")]
    public DateTime? ConstructionFinishTime;

    [Json(IsTransient = false, Name = "p")]
    public double? AdditionalProbabilityCoef;
    
    /// <summary>
    /// True only when a finish time is set and the current server time is past it.
    /// </summary>
    public bool IsGoingToFinished { get { return ConstructionFinishTime.HasValue && AppModel.ServerTime.UtcNow > ConstructionFinishTime.Value; } }

    /// <summary>
    /// An order with no finish time counts as already built.
    /// </summary>
    public bool IsAlreadyBuilt { get { return !ConstructionFinishTime.HasValue; } }
    
  }
}
