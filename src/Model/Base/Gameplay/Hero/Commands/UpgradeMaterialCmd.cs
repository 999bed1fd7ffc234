/*
 * Merges crafting materials of one grade into the next grade at a four-to-one ratio, as an
 * undoable edit command. Validate checks the grade range, that the count is a multiple of four,
 * that the material exists in static data and that the hero holds enough of it. PreEdit then moves
 * Count units at Grade into Count / 4 units at Grade + 1. Edit applies the experience amount it
 * receives as output unless the hero is dead.
 */
using Assets.Model.Base.Common.Analytics;
using Assets.Model.Base.Gameplay.Hero.Data;
using Assets.Model.Base.Gameplay.Static.Data;
using Assets.Model.Base.Gameplay.Static;
using Assets.Model.Base.Gameplay.EntityEffects.Data;
using Assets.Model.Base.Common.Errors;
using Assets.Model.Base.Network.GameServer;
using Json;
namespace Assets.Model.Base.Gameplay.Hero.Commands
{
  /// <summary>
  /// Command to upgrade hero's material
  /// </summary>
  public class UpgradeMaterialCmd : UserEditCmd<UpgradeMaterialCmd.Input, int>
  {
    /// <summary>
    /// Request payload; Grade and Count describe the stack being consumed, not the one produced.
    /// </summary>
    public class Input
    {
      [Json(IsTransient = false, Name = "m")]
      public int MaterialId;

      [Json(IsTransient = false, Name = "g")]
      public int Grade; //current grade

      [Json(IsTransient = false, Name = "c")]
      public int Count; //current count
    }

    public UpgradeMaterialCmd(int materialId, int grade, int count)
    {
      EventCategory = EventCategory.Hero;
      Init("HeroManager.UpgradeMaterial", new Input
        {
          MaterialId = materialId,
          Grade = grade,
          Count = count
        });
    }

    protected override void Validate(UserReadContext user, Input input)
    {
      if (input.Grade < 0 || input.Grade > StaticHeroData.GradesCount)
        throw new ClientLogicException(ErrorCode.Generic_InvalidObjectGrade,
          "Unknown grade");

      // The top grade has nothing to merge into: with a GradesCount of 5, grades 4 and above are
      // rejected here.
      if (input.Grade >= StaticHeroData.GradesCount - 1)
        throw new ClientLogicException(ErrorCode.Hero_Material_Upgrade_CannotCraftMaximumGrade,
          "Maximum grade reached");

      // A count of 0 also passes this check, since 0 % 4 is 0.
      if (input.Count % 4 != 0)
        throw new ClientLogicException(ErrorCode.Hero_Material_Upgrade_CountMustBeMultipleOfFour,
          "Count must be a multiple of four");

      if (StaticData.Current.HeroData.GetCraftMaterialType(input.MaterialId) == null)
        throw new ClientLogicException(ErrorCode.Hero_Material_UnknownMaterial,
          "Material not found");

      if (!user.Hero.HasEnoughMaterials(input.MaterialId, input.Grade, input.Count))
        throw new ClientLogicException(ErrorCode.Hero_Material_NotEnough,
          "Not enough materials to craft");
    }

    protected override void PreEdit(UserEditContext user, Input input)
    {
      user.Hero.RemoveMaterial(input.MaterialId, input.Grade, input.Count);
      // Integer division is exact because Validate requires a multiple of four; for example, 12
      // units at grade 1 become 3 units at grade 2.
      user.Hero.AddMaterial(input.MaterialId, input.Grade + 1, input.Count / 4);
    }

    protected override void Edit(UserEditContext user, Input input, int output)
    {
      // No exp for dead hero
      if (user.Hero.State == HeroState.Dead) return;

      // The output value is applied as an experience change, with the user's entity effects passed
      // along.
      user.Hero.ChangeExperience(output, user.EntityEffects);
    }

    /// <summary>
    /// Undo removes the merged materials of the next grade and restores the input count at the
    /// input grade, the reverse of PreEdit.
    /// </summary>
    protected override bool Undo(UserEditContext user, Input input)
    {
      user.Hero.RemoveMaterial(input.MaterialId, input.Grade + 1, input.Count / 4);
      user.Hero.AddMaterial(input.MaterialId, input.Grade, input.Count);
      return true;
    }
  }
}
