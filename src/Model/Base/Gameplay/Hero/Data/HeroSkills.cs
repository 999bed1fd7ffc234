/*
 * Tracks the hero's upgraded skills and unspent skill points. Update passes UpdatableUtils a
 * type-id match plus callbacks that queue OnChanged for each added or changed skill. It then
 * copies the skill points and queues SkillPointsChanged only when they differ. CalcHash combines
 * both parts.
 */
using System.Collections.Generic;
using Assets.Model.Base.Common.Errors;
using Assets.Model.Base.Gameplay.Common.SceneObjects;
using Assets.Model.Base.Gameplay.Static;
using Json;

namespace Assets.Model.Base.Gameplay.Hero.Data
{
  public class HeroSkills : IUpdatable<HeroSkills>
  {
    [Json(IsTransient = false, Name = "s")]
    public List<SceneObject> UpgradedSkills;

    [Json(IsTransient = false, Name = "sp")]
    public int SkillPoints;

    public void Update(UserEditContext user, HeroSkills other)
    {
      UpdatableUtils.Update(user, ref UpgradedSkills, other.UpgradedSkills,
        (f, o) => f.TypeId == o.TypeId,
        (u, o) => 
          {
            //Здесь нет проверки на тип. Если при апдейте был получен тип, которого нет
            //То в этом случае надо вылетать
            user.Hero.Skills.OnChanged.Enqueue(o);
          },  //added
        (u, o) =>
          {
            user.Hero.Skills.OnChanged.Enqueue(o);
          }); // changed

      if(SkillPoints!=other.SkillPoints)
      {
        SkillPoints = other.SkillPoints;
        user.Hero.Skills.SkillPointsChanged.Enqueue();
      }
    }

    public int CalcHash()
    {
      int hash = SkillPoints.GetHashCode();
      // A null skill list leaves the hash as the skill points' hash alone.
      if(UpgradedSkills!=null)
        hash = (hash * 397) ^ UpdatableUtils.CalcHash(UpgradedSkills, o => o.CalcHash());
      return hash;
    }
  }
}
