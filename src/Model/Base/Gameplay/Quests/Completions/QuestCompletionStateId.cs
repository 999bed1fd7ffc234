/*
 * Quest completion states: InProgress is zero and Completed jumps to nine.
 */
namespace Assets.Model.Base.Gameplay.Quests.Completions {
    public enum QuestCompletionStateId {
        InProgress = 0,
        Completed = 9,
    }
}
