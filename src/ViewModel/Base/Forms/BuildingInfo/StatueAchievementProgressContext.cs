/*
 * Shows progress toward one achievement quest as a value, a "count/required" text and a visibility
 * flag. Set stores the quest state in a finder and zeroes the time-left value. Subscribe and
 * Refresh then look the quest up again for the given user on every call, so they always work with
 * that user's current state. Refresh hides the progress once the quest is completed; otherwise it
 * reads the first completion's stats counter.
 */
using Assets.Model.Base;
using Assets.Model.Base.Common.Misc;
using Assets.Model.Base.Gameplay;
using Assets.Model.Base.Gameplay.Quests.Completions;
using Assets.Model.Base.Gameplay.Quests.Data;
using Assets.ViewModel.Base.Common.Contextes;
using Assets.ViewModel.Base.Common.Contextes.Core;

namespace Assets.ViewModel.Base.Forms.BuildingInfo
{
    public class StatueAchievementProgressContext : RefreshableContext
    {
        public readonly StringProperty ProgressText = new StringProperty();
        public readonly FloatProperty ProgressValue = new FloatProperty();
        public readonly FloatProperty ProgressTimeLeft = new FloatProperty();
        public readonly BoolProperty ProgressVisibility = new BoolProperty();
        private readonly QuestStateFinder _achievementFinder = new QuestStateFinder();

        public void Set(UserReadContext user, QuestState questState)
        {
            _achievementFinder.SetObject(questState);
            ProgressTimeLeft.Set(0);
        }

        protected override void Subscribe(UserReadContext user)
        {
            var achievement = _achievementFinder.GetCorrespondingObject(user);
            // No subscription is made when the quest is missing or has no completions, so
            // quest-state changes will not trigger refreshes for it.
            if (achievement == null || achievement.Completions == null)
                return;

            Subscriber.Enable(user.Quests.QuestStateChanged, achievement);
        }

        protected override void Refresh(UserReadContext user)
        {
            var achievement = _achievementFinder.GetCorrespondingObject(user);
            if (achievement == null)
                return;

            var isCompleted = achievement.StateId == QuestStateId.Completed;

            ProgressVisibility.Set(!isCompleted);
            if (isCompleted)
                return;

            UpdateProgress(user);
        }

        private void UpdateProgress(UserReadContext user)
        {
            var achievement = _achievementFinder.GetCorrespondingObject(user);
            // Only the first completion is read, and only when it is stats-based.
            if (achievement == null || achievement.Completions == null || achievement.Completions[0].ByStats == null)
                return;

            var qcm = achievement.Completions[0].ByStats;
            var counterValue = (int)user.Stats.GetValue(qcm.StatsTypeId);
            // The counter is capped at the required value: 12 against a required 10 is clamped to
            // 10, so the text reads 10/10.
            counterValue = counterValue > qcm.ValueRequired ? (int)qcm.ValueRequired : counterValue;
            ProgressValue.Set((float)(counterValue / qcm.ValueRequired));
            ProgressText.Set(string.Format("{0}/{1}", counterValue, qcm.ValueRequired));
        }
    }
}
