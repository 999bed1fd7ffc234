/*
 * Describes a hero skill upgrade as an edit command. The constructor sets the hero analytics
 * category and registers the command name with the skill type id. Validate rejects the request
 * with a ClientLogicException when the type is unknown or not a hero skill, a prerequisite is
 * missing, the skill is at maximum level, or no skill points are left. Edit applies the level it
 * is given to the hero's skill collection.
 */
using Assets.Model.Base.Common.Analytics;
using Assets.Model.Base.Common.Errors;
using Assets.Model.Base.Gameplay.Common.SceneObjectTypes;
using Assets.Model.Base.Gameplay.EntityEffects.Data;
using Assets.Model.Base.Gameplay.Hero.Data;
using Assets.Model.Base.Gameplay.Static;
using Assets.Model.Base.Gameplay.Static.Data;
using Assets.Model.Base.Network.GameServer;
using Json;

namespace Assets.Model.Base.Gameplay.Hero.Commands
{
  /// <summary>
  /// Command to upgrade hero's skill
  /// </summary>
  public class UpgradeHeroSkillCmd : UserEditCmd<int, int>
  {
    /// <summary>
    /// Result payload carrying the skill level, serialized under key "l".
    /// </summary>
    public class Output
    {
      [Json(IsTransient = false, Name = "l")]
      public int Level;
    }

    public UpgradeHeroSkillCmd(int typeId)
    {
      EventCategory = EventCategory.Hero;
      Init("HeroManager.UpgradeSkill", typeId);
    }

    /// <summary>
    /// The checks run in order and the first failure throws. The existence check comes first
    /// because the later checks dereference both stype and skill.
    /// </summary>
    protected override void Validate(UserReadContext user, int typeId)
    {
      var stype = StaticData.GetObjectType(typeId);
      var skill = user.Hero.Skills[typeId];
      if(stype == null || skill == null)
        throw new ClientLogicException(ErrorCode.Skill_SkillNotFound, "Cannot find hero skill");

      if(!stype.IsHeroSkill)
        throw new ClientLogicException(ErrorCode.Skill_SkillNotFound, "Wrong hero skill id");

      // A non-empty MissingObjects list means prerequisites are unmet; a null list passes this
      // check.
      if(skill.Buyable.MissingObjects != null && skill.Buyable.MissingObjects.Count > 0)
        throw new ClientLogicException(ErrorCode.Skill_RequiredSkillMissing, "Some requirements are missing");

      if(skill.IsMaxLevel)
        throw new ClientLogicException(ErrorCode.Skill_MaximumLevelReached, "Cannot upgrade above maximum");
      
      // Zero and negative point counts both block the upgrade.
      if(user.Hero.Skills.SkillPoints <= 0)
        throw new ClientLogicException(ErrorCode.Skill_WrongPointsAmountToDiscard, "No skill points to spend");
    }

    protected override void Edit(UserEditContext user, int typeId, int level)
    {
      // The level comes from the command output and is not computed here from the current level.
      user.Hero.Skills.AddOrUpgradeSkill(typeId, level);
    }

  }
}
