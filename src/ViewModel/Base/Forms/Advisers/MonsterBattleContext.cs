/*
 * Fills a monster attack report from the message whose id is in the state, and redraws it whenever
 * the user's messages change. Refresh stops early unless the message has a battle result that
 * includes a monster attack part. The monster's name and picture come from its skin's static data,
 * and its level and maximum health from the monster type's; each pair is left as before when that
 * static entry is missing. GetSections folds the strikes into one section per strike kind. The
 * report row's previous and next buttons switch the state to another message id and mark the form
 * dirty.
 */
using System.Collections.Generic;
using System.Linq;
using Assets.Model.Base.Gameplay.LoyalityProgram.Data;
using Assets.Model.Base.Gameplay;
using Assets.Model.Base.Gameplay.Static;
using Assets.Model.Base.Gameplay.Troops;
using Assets.ViewModel.Base.Common.Contextes;
using Assets.ViewModel.Base.Common.Contextes.Core;
using Assets.ViewModel.Base.Forms.Advisers.AdvisersReportsItems;

namespace Assets.ViewModel.Base.Forms.Advisers
{
    /// <summary>
    /// Report of an attack on a monster: the monster, its health left, the energy spent and one
    /// section per kind of strike, in which strikes of the same kind are summed.
    /// </summary>
    public class MonsterBattleContext : FormContext<MonsterBattleContext.State>
    {
        public readonly MilitaryReportItemContext Report = new MilitaryReportItemContext();
        public readonly Collection<MonsterStrikeSectionContext> Strikes = new Collection<MonsterStrikeSectionContext>();
        public readonly StringProperty MonsterName = new StringProperty();
        public readonly StringProperty MonsterUrl = new StringProperty();
        public readonly IntProperty MonsterLevel = new IntProperty();
        public readonly IntProperty MonsterHealthLeft = new IntProperty();
        public readonly IntProperty MonsterMaxHealth = new IntProperty();
        public readonly IntProperty EnergySpent = new IntProperty();
        public readonly BoolProperty IsMonsterKilled = new BoolProperty();

        public class State
        {
            public long MessageId;
        }

        protected override void Initialize(UserReadContext user)
        {
            Report.NavigationButtonClick += OnNavigationButtonClick;
        }

        protected override void Subscribe(UserReadContext user)
        {
            Subscriber.Enable(user.Messages.OnMessagesChanged);
        }

        protected override void Refresh(UserReadContext user)
        {
            CheckEmptyState();
            var message = user.Messages.Messages.FirstOrDefault(m => m.Header.Id == CurrentState.MessageId);
            if (message == null || message.Body == null || message.Body.BattleResult == null)
                return;

            // A battle result without a monster attack part is not a monster report, so the form
            // is left as it was.
            var result = message.Body.BattleResult.MonsterAttackResult;
            if (result == null)
                return;

            Report.Set(user, message);
            Report.SetNavigation(user);

            var monsterType = StaticData.Current.MonsterData.GetMonsterType(result.MonsterTypeId);
            var skinType = StaticData.Current.MonsterData.GetMonsterSkinType(result.MonsterSkinTypeId);
            if (skinType != null)
            {
                MonsterName.Set(skinType.Name);
                MonsterUrl.Set(skinType.SmallUrl);
            }
            if (monsterType != null)
            {
                MonsterLevel.Set(monsterType.Level);
                MonsterMaxHealth.Set(monsterType.MaxHealthPoints);
            }
            MonsterHealthLeft.Set(result.MonsterLeftHealthPoints);
            // Health at or below zero counts as killed; for example, -3 left shows the monster as
            // killed, with -3 as the health left.
            IsMonsterKilled.Set(result.MonsterLeftHealthPoints <= 0);
            EnergySpent.Set(result.EnergySpent);

            Strikes.Set(GetSections(result.Strikes));
        }

        /// <summary>
        /// One section per strike kind, in the order the kinds first appear.
        /// </summary>
        private static List<MonsterStrikeSectionContext> GetSections(List<MonsterStrike> strikes)
        {
            var sections = new List<MonsterStrikeSectionContext>();
            // Null strikes yield an empty section list.
            if (strikes == null)
                return sections;

            foreach (var strike in strikes)
            {
                // A strike with no trophy gets an empty prize, so a section is never given a null
                // prize.
                var state = new MonsterStrikeSectionContext.State
                {
                    Prize = strike.Trophy ?? new UserPrize(),
                    Type = strike.StrikeType,
                    Count = strike.StrikesCount,
                    Damage = strike.Damage,
                    QuestBonusByPrototypeId = strike.QuestBonusByPrototypeId
                };

                // Sections are matched by strike kind through a linear search. The first strike of
                // a kind creates its section with Set, and later strikes of that kind go into that
                // section through Add. For example, kinds A, B, A give two sections, A then B,
                // with the second A added into the first.
                var section = sections.FirstOrDefault(s => s.StrikeTypeId == strike.StrikeType);
                if (section == null)
                {
                    section = new MonsterStrikeSectionContext();
                    section.Set(state);
                    sections.Add(section);
                }
                else
                {
                    section.Add(state);
                }
            }

            return sections;
        }

        private void OnNavigationButtonClick(long messageId, bool showReport)
        {
            // Setting the id and marking the form dirty makes the next Refresh load that message.
            CurrentState.MessageId = messageId;
            MarkAsDirty();
        }
    }
}
