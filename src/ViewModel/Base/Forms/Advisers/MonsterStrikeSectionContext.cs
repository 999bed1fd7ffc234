/*
 * Presents one monster-strike type of a report as bindable values: a name with a strike count,
 * localized damage text, hero experience and a trophy list. Set replaces everything from a State
 * snapshot. Add folds further snapshots into running totals, merging the prize and summing quest
 * bonuses per prototype id. Add builds on the prize and totals that Set left, so Set runs first.
 * Both end in SetTrophies, which rebuilds the trophy list from the accumulated data.
 */
using System.Collections.Generic;
using Assets.Model.Base.Common.Localization;
using Assets.Model.Base.Gameplay;
using Assets.Model.Base.Gameplay.LoyalityProgram.Data;
using Assets.Model.Base.Gameplay.Troops;
using Assets.ViewModel.Base.Common.Contextes;
using Assets.ViewModel.Base.Common.Contextes.Core;
using Assets.ViewModel.Base.Controls;

namespace Assets.ViewModel.Base.Forms.Advisers
{
    public class MonsterStrikeSectionContext : SimpleContext
    {
        /// <summary>
        /// Snapshot passed to Set and Add; Prize is read for HeroExperience with no null check, so
        /// it must be present.
        /// </summary>
        public class State
        {
            public UserPrize Prize;
            public MonsterStrike.StrikeTypeId Type;
            public int Count;
            public int Damage;
            public Dictionary<int, long> QuestBonusByPrototypeId;
        }
        
        private UserPrize _prize;

        private Dictionary<int, long> _questBonusByPrototypeId;
        private int _damageDealt;
        private int _experienceGain;

        public readonly IntProperty StrikeType = new IntProperty();
        public readonly StringProperty StrikeName = new StringProperty();
        public readonly Collection<TrophyItemContext> Trophies = new Collection<TrophyItemContext>();
        public readonly IntProperty StrikesCount = new IntProperty();
        public readonly StringProperty DamageDealt = new StringProperty();
        public readonly IntProperty ExperienceGain = new IntProperty();
        
        public MonsterStrike.StrikeTypeId StrikeTypeId { get; private set; }

        public void Set(State state)
        {
            if (state == null) return;

            StrikeTypeId = state.Type;
            StrikeType.Set((int)StrikeTypeId);
            StrikesCount.Set(state.Count);
            // The label comes from the stored count, e.g. Count 3 gives the strike's name followed
            // by " ×3".
            StrikeName.Set(string.Concat(MonsterStrike.GetStrikeNameByType(state.Type), " ×", StrikesCount.Value.ToString()));
            _damageDealt = state.Damage;
            DamageDealt.Set(Localizer.Instance.Localize("forms-monsterReport_DamageDealt", _damageDealt));
            _experienceGain = state.Prize.HeroExperience;
            ExperienceGain.Set(_experienceGain);
            _prize = state.Prize;
            _questBonusByPrototypeId = state.QuestBonusByPrototypeId;
            SetTrophies();
        }
        
        public void Add(State state)
        {
            if (state == null) return;

            StrikesCount.Set(StrikesCount.Value + state.Count);
            // The label is rebuilt from the new total, e.g. 2 stored plus a state with Count 3
            // shows ×5. The name comes from this state's Type, while StrikeTypeId stays as Set
            // left it.
            StrikeName.Set(string.Concat(MonsterStrike.GetStrikeNameByType(state.Type), " ×", StrikesCount.Value.ToString()));
            // Damage and experience are kept as private ints so the shown values can be
            // regenerated from running totals.
            _damageDealt += state.Damage;
            DamageDealt.Set(Localizer.Instance.Localize("forms-monsterReport_DamageDealt", _damageDealt));
            _experienceGain += state.Prize.HeroExperience;
            ExperienceGain.Set(_experienceGain);
            _prize = _prize.Merge(state.Prize);
            
            if (state.QuestBonusByPrototypeId != null)
            {
                // The first incoming map is stored by reference, so later Adds write into that
                // same dictionary object.
                if (_questBonusByPrototypeId == null)
                {
                    _questBonusByPrototypeId = state.QuestBonusByPrototypeId;
                }
                else
                {
                    foreach (var couple in state.QuestBonusByPrototypeId)
                    {
                        // Matching prototype ids are summed, e.g. {5:10} plus {5:4, 7:1} gives
                        // {5:14, 7:1}.
                        if (_questBonusByPrototypeId.ContainsKey(couple.Key))
                        {
                            _questBonusByPrototypeId[couple.Key] += couple.Value;
                        }
                        else
                        {
                            _questBonusByPrototypeId.Add(couple.Key, couple.Value);
                        }
                    }
                }
            }
            
            SetTrophies();
        }
        
        private void SetTrophies()
        {
            // Clearing first keeps repeated Set/Add calls from piling up duplicates; prize
            // trophies are listed before quest-bonus trophies.
            Trophies.Clear();
            var prizeTrophies = TrophyItemContext.GetTrophiesContextsFromUserPrize(_prize, false);
            prizeTrophies.AddRange(TrophyItemContext.GetTrophiesContextsFromQuestBonuses(_questBonusByPrototypeId));
            Trophies.AddRange(prizeTrophies);
        }
    }
}
