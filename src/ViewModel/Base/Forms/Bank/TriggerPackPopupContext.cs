/*
 * Popup that shows a trigger pack through an embedded TriggerPackContext, built from the quest id
 * in its state with all extra items listed. On refresh, it closes once the trigger manager reports
 * the trigger as no longer alive.
 */
using Assets.Model.Base;
using Assets.Model.Base.Gameplay;
using Assets.ViewModel.Base.Common.Contextes;

namespace Assets.ViewModel.Base.Forms.Bank
{
    public class TriggerPackPopupContext : PopupContextRefreshable<TriggerPackPopupContext.State>
    {
        public readonly TriggerPackContext TriggerPack = new TriggerPackContext();

        protected override void Set()
        {
            // The default item count of -1 lists every extra item.
            TriggerPack.SetWithOpeningUserReadContext(CurrentState.TriggerQuestId);
        }

        protected override void Subscribe(UserReadContext user)
        {
            Subscriber.Enable(user.Quests.StatesChanged);
        }

        protected override void Refresh(UserReadContext user)
        {
            CheckIfTriggerAlive(user);
        }

        private void CheckIfTriggerAlive(UserReadContext user)
        {
            // The check uses the state's quest id rather than the one stored in TriggerPack.
            if (!AppViewModel.SceneManager.UiSceneContext.TriggerManager.IsTriggerAlive(user, CurrentState.TriggerQuestId))
            {
                ClosePopup();
            }
        }

        public void ClosePopup()
        {
            Close(false);
        }

        #region CurrentState

        public class State
        {
            public int TriggerQuestId;
        }

        #endregion
    }
}
