/*
 * Read-only view over the hero's skill data that looks up learned skills, totals spent points and
 * turns skills into stat effects for the entity effects system. Data stays null when the user has
 * no hero data or no skill data; SkillPointsSpended, the indexer and the effect methods check for
 * that. GetAppliedEffects filters what GetHeroSkillsEffects yields. GetProducerUpdatedEvents names
 * OnChanged as the event after which those effects must be collected again.
 */
using System.Collections.Generic;
using System.Linq;
using Assets.Model.Base.Common;
using Assets.Model.Base.Common.Events;
using Assets.Model.Base.Gameplay.Common.SceneObjects;
using Assets.Model.Base.Gameplay.EntityEffects;
using Assets.Model.Base.Gameplay.EntityEffects.Data;
using Assets.Model.Base.Gameplay.Hero.Data;
using Assets.Model.Base.Gameplay.Static;
using Assets.Model.Base.Gameplay.Users;

namespace Assets.Model.Base.Gameplay.Hero
{

    public abstract class HeroSkillsWrapperReadonly : IEntityEffectsProducer
    {
        protected HeroSkills Data;
        protected UserWrapper User;

        public readonly UserEvent<SceneObject> OnChanged = new UserEvent<SceneObject>("HeroSkills.OnChanged");
        public readonly UserEvent SkillPointsChanged = new UserEvent("HeroSkills.SkillPointsChanged");

        protected HeroSkillsWrapperReadonly(User user, UserWrapper wrapper)
        {
            if (user.GameData.HeroData != null && user.GameData.HeroData.Skills != null)
            {
                Data = user.GameData.HeroData.Skills.MustBeUpdatable();
            }
            User = wrapper;
        }

        public int SkillPoints
        {
            get { return Data.SkillPoints; }
        }

        /// <summary>
        /// Sums each learned skill's compensation, the same amount RemoveSkill refunds. Returns 0
        /// when there is no skill data or no learned skill.
        /// </summary>
        public int SkillPointsSpended
        {
            get
            {
                if (Data == null || Data.UpgradedSkills == null || Data.UpgradedSkills.Count <= 0)
                {
                    return 0;
                }
                var retVal = 0;

                for (var i = 0; i < Data.UpgradedSkills.Count; i++)
                {
                    retVal += Data.UpgradedSkills[i].GetSkillPointsCompensation();
                }
                return retVal;
            }
        }

        public SceneObject this[int typeId]
        {
            get
            {
                SceneObject retVal = null;
                if (Data != null && Data.UpgradedSkills != null)
                {
                    retVal = Data.UpgradedSkills.Find(t => t.TypeId == typeId);
                }
                // When no learned skill matches, falls back to the object currently being bought
                // for that type, provided a buying context exists.
                if (retVal == null && User.Buying != null)
                {
                    return User.Buying.GetBuyingObject(StaticData.GetObjectType(typeId));
                }
                return retVal;
            }
        }

        public SceneObject GetSkill(int skillTypeId)
        {
            return Data.UpgradedSkills.Find(s => s.TypeId == skillTypeId);
        }

        public int GetSkillLevel(int skillTypeId)
        {
            var skill = GetSkill(skillTypeId);
            return skill == null ? 0 : skill.Level;
        }

        /// <summary>
        /// True only for a learned skill at or above the given level; GetSkillLevel reports 0 for a
        /// skill that is not learned.
        /// </summary>
        public bool HasActiveSkill(int typeId, int level)
        {
            return GetSkill(typeId) != null && GetSkillLevel(typeId) >= level;
        }

        public IEnumerable<EntityStatEffect> ProduceTroopEffects(EntityStatKindId stat, Common.SceneObjectTypes.SceneObjectType sot)
        {
            return GetAppliedEffects(stat, sot.Id);
        }

        public IEnumerable<EntityStatEffect> ProduceSectorEffects(EntityStatKindId stat)
        {
            return GetAppliedEffects(stat);
        }

        /// <summary>
        /// Skill effects change only when a skill changes, so only OnChanged is listed and the
        /// plain event list is empty.
        /// </summary>
        public void GetProducerUpdatedEvents(out List<UserEvent> events, out List<UserEvent<SceneObject>> eventsSo)
        {
            events = new List<UserEvent>();
            eventsSo = new List<UserEvent<SceneObject>> { OnChanged };
        }

        /// <summary>
        /// Returns null, not an empty sequence, when no skill is learned. Otherwise keeps effects
        /// for the requested stat and, when sotId is given, only those whose affected troop types
        /// contain it.
        /// </summary>
        private IEnumerable<EntityStatEffect> GetAppliedEffects(EntityStatKindId statType, int? sotId = null)
        {
            var heroSkillsEffect = GetHeroSkillsEffects();

            if (heroSkillsEffect == null)
            {
                return null;
            }

            return heroSkillsEffect.Where(effect =>
                effect.Stat == statType
                && (sotId == null || effect.GetAffectedTroopsTypes().Contains(sotId.Value)));
        }

        private IEnumerable<EntityStatEffect> GetHeroSkillsEffects()
        {
            if (Data == null || Data.UpgradedSkills == null || Data.UpgradedSkills.Count == 0)
            {
                return null;
            }

            // The hero state is read once here, but SelectMany is lazy, so Source and IsActive are
            // written onto the effect objects each time the result is enumerated. LevelInfos is
            // indexed by Level - 1, so a level-1 skill uses entry 0.
            var currentHeroState = User.Hero.State;
            return Data.UpgradedSkills
                .Where(so => so.HeroSkillInfo != null)
                .SelectMany(
                    skill => skill.Type.HeroSkillInfo.LevelInfos[skill.Level - 1].Effects,
                    (o, effect) =>
                    {
                        effect.Source = EffectSourceKindId.HeroSkill;
                        effect.IsActive = EntityEffectsManager.IsHeroStatActive(currentHeroState, effect.Stat);
                        return effect;
                    });
        }
    }
}
