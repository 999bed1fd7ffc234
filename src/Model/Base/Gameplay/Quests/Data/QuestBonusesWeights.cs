namespace Assets.Model.Base.Gameplay.Quests.Data {
    /// <summary>
    /// Weights that come with a reward bundle; the client only carries them along with the bundle.
    /// </summary>
    public class QuestBonusesWeights {
    }
}
