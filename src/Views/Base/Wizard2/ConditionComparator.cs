using System.Collections.Generic;

namespace Assets.Views.Base.Wizard2
{
    /// <summary>
    /// Matches the states a condition lists against the state of a game event.
    /// </summary>
    public static class ConditionComparator
    {
        /// <summary>
        /// The listed states are compared position by position with the first states of the
        /// event: [1, 5] matches an event [1, 5, 0] but not [1, 6]. A condition that lists no
        /// states matches every event; an event without states matches only such a condition.
        /// </summary>
        public static bool Compare(List<int> conditionStates, List<int> eventStates)
        {
            if (conditionStates == null || conditionStates.Count == 0)
                return true;
            if (eventStates == null || eventStates.Count < conditionStates.Count)
                return false;
            for (int i = 0; i < conditionStates.Count; i++)
            {
                if (conditionStates[i] != eventStates[i])
                    return false;
            }
            return true;
        }
    }
}
