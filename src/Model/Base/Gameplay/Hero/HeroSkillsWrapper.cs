/*
 * Mutable skill wrapper that spends skill points to learn or raise skills, refunds them when
 * skills are lowered or reset, and grants points for levels gained. Every change to the balance
 * goes through SkillPoints, so SkillPointsChanged is queued each time. Each skill change queues
 * OnChanged with the affected skill object.
 */
using Assets.Model.Base.Common.Errors;
using Assets.Model.Base.Gameplay.Hero.Data;
using Assets.Model.Base.Gameplay.Users;
using Assets.Model.Base.Gameplay.Static;
using Assets.Model.Base.Gameplay.Common.SceneObjects;

namespace Assets.Model.Base.Gameplay.Hero
{
    public class HeroSkillsWrapper : HeroSkillsWrapperReadonly
    {
        public HeroSkillsWrapper(User user, UserWrapper wrapper)
            : base(user, wrapper)
        {
        }

		public new int SkillPoints
        {
            get { return Data.SkillPoints; }
            // Writes straight into the skill data and queues SkillPointsChanged, so every += and
            // -- below raises the event.
            set
            {
                Data.SkillPoints = value;
                SkillPointsChanged.Enqueue();
            }
        }

        // level in params is actually a next level e.g., to upgrade level 2 to level 3 it should get 3
        public void AddOrUpgradeSkill(int skillTypeId, int newLevel)
        {
            // A missing skill is created and stored before its level is set, so learning and
            // upgrading share one path. Either way exactly one point is spent.
            var skillInfo = GetSkill(skillTypeId);
            if (skillInfo == null)
            {
                skillInfo = SceneObject.MakeHeroSkill(skillTypeId);
                Data.UpgradedSkills.Add(skillInfo);
            }

            skillInfo.SetLevel(newLevel);
            SkillPoints--;

            OnChanged.Enqueue(skillInfo);
        }

        private void RemoveSkill(HeroSkillTypeId skillTypeId, bool compensateSkillPoints = false)
        {
            var skillUI = GetSkill((int)skillTypeId);

            if (skillUI == null)
            {
                return;
            }

            // The refund is the skill's GetSkillPointsCompensation, the same amount
            // SkillPointsSpended counts for it.
            if (compensateSkillPoints)
            {
                SkillPoints += skillUI.GetSkillPointsCompensation();
            }

            Data.UpgradedSkills.Remove(skillUI);
            OnChanged.Enqueue(skillUI);
        }

        private void DowngradeSkill(HeroSkillTypeId skillTypeId, bool compensateSkillPoints = false)
        {
            var skillInfo = GetSkill((int)skillTypeId);
            if (skillInfo == null)
            {
                throw new ClientLogicException(ErrorCode.Hero_Skill_SkillNotFound, string.Format("Skill {0} not found", skillTypeId));
            }

            var level = skillInfo.Level;

            // A level-1 skill is removed rather than set to level 0. Higher levels drop by one and
            // refund a single point; for example, level 3 becomes 2 and returns 1 point.
            if (level <= 1)
            {
                RemoveSkill(skillTypeId, compensateSkillPoints);
            }
            else
            {
                skillInfo.SetLevel(level - 1);
                if (compensateSkillPoints)
                {
                    SkillPoints++;
                }
            }

            OnChanged.Enqueue(skillInfo);
        }

        public void ResetSkills()
        {
            var upgradedSkills = Data.UpgradedSkills;
            // DowngradeSkill removes a skill once it is at level 1, so the list shrinks and index
            // 0 always holds the next skill to strip. A level-3 skill takes three calls: 3 to 2
            // (+1), 2 to 1 (+1), then removal (+its compensation).
            while (upgradedSkills.Count > 0)
            {
                var skill = upgradedSkills[0];
                for (var level = skill.Level; level > 0; level--)
                {
                    DowngradeSkill((HeroSkillTypeId) skill.TypeId, true);
                }
            }
        }

        public void UpdateSkillPoints(int previousLevel)
        {
            // Adds the points of every level above previousLevel up to the current hero level.
            // With previousLevel 3 and hero level 5, it adds the points listed for levels 4 and 5.
            // Nothing is added if the level did not rise.
            if (previousLevel >= User.Hero.Level)
            {
                return;
            }

            for (var newLevel = previousLevel + 1; newLevel <= User.Hero.Level; newLevel++)
            {
                var skillPoints = StaticData.Current.HeroData.GetHeroLevelInfo(newLevel).SkillPoints;
                SkillPoints += skillPoints;
            }
        }
    }
}
