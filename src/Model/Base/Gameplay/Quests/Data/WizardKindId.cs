/*
 * Wizard kinds numbered zero to three: PvP, GlobalMission, Vip, Hospital.
 */
namespace Assets.Model.Base.Gameplay.Quests.Data {
    public enum WizardKindId {
        PvP = 0,
        GlobalMission = 1,
        Vip = 2,
        Hospital = 3,
    }
}
