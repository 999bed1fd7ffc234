/*
 * Formats quest data for display. A completed-stage count becomes a counter icon kind and counter
 * text. The quest's text steps are joined into one string. The one-argument GetQuestSteps returns
 * empty for a null quest and delegates to the two-argument form with line breaks on; the obsolete
 * overload first looks the quest up by id.
 */
using Assets.Model.Base;
using Assets.Model.Base.Common.Localization;
using Assets.Model.Base.Gameplay;
using Assets.Model.Base.Gameplay.Quests.Completions;
using Assets.Model.Base.Gameplay.Quests.Data;
using System;
using System.Globalization;

namespace Assets.ViewModel.Base.Forms.Questinfo
{
    static class QuestsHelper
    {
        /// <summary>
        /// Определяет значок квеста, в здависимости от его статуса
        /// </summary>
        public static QuestsCounterType GetQuestCounterType(UserReadContext user, int completedAmount)
        {
            // Zero gives NoCompleted; any other value, negatives included, gives Completed.
            return completedAmount == 0 ? QuestsCounterType.NoCompleted : QuestsCounterType.Completed;
        }

        /// <summary>
        /// Определяет текст, с количеством выполненых сейчас этапов квеста
        /// </summary>
        public static string GetQuestCounterText(int completedAmount)
        {
            // A positive count shows as digits, so 3 gives "3"; zero or a negative count shows an
            // exclamation mark. Invariant culture keeps the digits the same in every locale.
            return completedAmount > 0 ? completedAmount.ToString(CultureInfo.InvariantCulture) : "!";
        }

        public enum QuestsCounterType
        {
            NoCompleted,
            Completed
        }

        /// <summary>
        /// Получаем краткий список заданий
        /// </summary>
        [Obsolete("Use QuestsHelper.GetQuestSteps(Quest quest). Prototype info is not needed.")]
        public static string GetQuestSteps(UserReadContext user, int questId)
        {
            var quest = user.Quests[questId];
            return GetQuestSteps(quest);
        }
        /// <summary>
        /// Получаем краткий список заданий
        /// </summary>
        public static string GetQuestSteps(Quest quest)
        {
            if (quest == null) {
                return string.Empty;
            }

            string questSteps = GetQuestSteps(quest, true);
            return questSteps;
        }

        /// <summary>
        /// Does not check quest for null, so callers must do it, as the one-argument overload does.
        /// Returns empty when there are no text steps.
        /// </summary>
        public static string GetQuestSteps(Quest quest, bool addNewLine)
        {
            string result = string.Empty;

            if (
                (quest.TextSteps == null)
                ||
                (quest.TextSteps.Length == 0)) {

                return result;
            }

            int count = quest.TextSteps.AotCount();
            for (int i = 0; i < count; i++) {
                LocalizedText text = quest.TextSteps[i];
                // A line break follows every step except the last, so steps A, B, C become "A",
                // newline, "B", newline, "C" with no trailing break. With addNewLine false the
                // steps are run together.
                result += (addNewLine && i < (count - 1)) ? ((string)text + Environment.NewLine) : ((string)text);
            }
            return result;
        }
    }
}
