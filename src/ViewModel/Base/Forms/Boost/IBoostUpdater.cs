/*
 * Boost updater contract: every method except ExecuteCmdIfNeeded takes the UserReadContext it
 * works on, and GetBoostCost returns the cost as Resources.
 */
using Assets.Model.Base.Gameplay;
using Assets.Model.Base.Gameplay.Common;

namespace Assets.ViewModel.Base.Forms.Boost {
    public interface IBoostUpdater {
        void Subscribe(UserReadContext user);
        void UpdateContext(UserReadContext user);
        void UpdateDynamicData(UserReadContext user);
        void ExecuteCmdIfNeeded();
        Resources GetBoostCost(UserReadContext user);
    }
}
