/*
 * Global mission states with implicit values: InProgress zero, Won one, Lost two.
 */
namespace Assets.Model.Base.Gameplay.Quests.Completions {
    public enum GlobalMissionStateId {
        InProgress,
        Won,
        Lost
    }
}
