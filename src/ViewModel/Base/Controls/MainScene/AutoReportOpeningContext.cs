/*
 * Opens the newest battle report automatically after new messages are added. The first refresh
 * after Initialize is skipped. After that, each refresh takes the message with the latest body
 * time and checks it: it must carry a battle result, must not already be shown in the battle
 * result report form, and the user must be at level 20 or below. OpenReport then reads the message
 * again, chooses the monster battle form or the regular battle result form, and raises
 * OnAutoReportOpen.
 */
using System.Linq;

using Assets.Model.Base.Gameplay.Messages.Data;

using Assets.ViewModel.Base.Common.Contextes;
using Assets.ViewModel.Base.Common.Navigation;
using Assets.ViewModel.Base.Forms.Advisers;

using Assets.Model.Base;
using Assets.Model.Base.Gameplay.Troops;

namespace Assets.ViewModel.Base.Controls.MainScene
{
    /// <summary>
    /// Watches newly added messages and opens the latest battle report for players at level 20 or
    /// below.
    /// </summary>
    public class AutoReportOpeningContext : RefreshableContext
    {
        public AutoReportOpeningContext()
        {
        }

        /// <summary>
        /// Reset to true by Initialize, so the first Refresh after initialization only clears it
        /// and opens nothing.
        /// </summary>
        private bool _isFirstRefresh;

        /// <summary>
        /// Raised after the report form has been opened, and only when a report was actually
        /// opened.
        /// </summary>
        public event System.Action OnAutoReportOpen;

        protected override void Initialize(Model.Base.Gameplay.UserReadContext user)
        {
            _isFirstRefresh = true;
        }

        protected override void Subscribe(Model.Base.Gameplay.UserReadContext user)
        {
            Subscriber.Enable(user.Messages.OnMessagesAdded);
        }

        protected override void Refresh(Model.Base.Gameplay.UserReadContext user)
        {
            if (_isFirstRefresh)
            {
                _isFirstRefresh = false;
                return;
            }

            // Sorting by descending body time puts the newest message first; FirstOrDefault
            // returns null when there are no messages.
            var report =
             user.Messages.Messages.OrderByDescending(m => m.Body.Time).FirstOrDefault();
            
            if (report == null || (report.Body != null && report.Body.BattleResult == null) || report.Header == null || CheckIfReportIsOpened(report.Header.Id) || !CheckIfUserLevelSuitsRange(user))
            {
                return;
            }

            OpenReport(report.Header.Id);
        }

        private static bool CheckIfUserLevelSuitsRange(Model.Base.Gameplay.UserReadContext user)
        {
            return (user.Experience.Level <= 20);
        }

        /// <summary>
        /// True only when the current form is the battle result report form and its state holds the
        /// same message id.
        /// </summary>
        private static bool CheckIfReportIsOpened(long reportId)
        {
            IFormState form = AppViewModel.Forms.CurrentForm;
            if (form == null || form.Type != FormType.BattleResultReportForm)
            {
                return false;
            }

            var contextState = form.CurrentContextState as BattleResultContext.State;

            return contextState != null && contextState.MessageId == reportId;
        }

        private void OpenReport(long reportId)
        {
            bool isMonsterAttack;

            using (var userContext = AppModel.ReadUser())
            {
                // The message is looked up again by header id in a fresh user context; if it is
                // gone, an exception is thrown instead of a form being opened.
                var currentReport = userContext.Messages.Messages.FirstOrDefault(m => m.Header.Id == reportId);
                if (currentReport == null)
                {
                    throw new System.NullReferenceException("Message must be not null");
                }
                // A report counts as a monster attack only when its body type is BattleResult and
                // the attacker's troops order is MonsterAttack.
                isMonsterAttack = (currentReport.Body != null && currentReport.Body.TypeId == MessageTypeId.BattleResult
                    && currentReport.Body.BattleResult.AttackerTroopsOrder == TroopsOrderId.MonsterAttack);
            }

            if (isMonsterAttack)
            {
                AppViewModel.Forms.Open(FormType.MonsterBattleReportForm,
                    new MonsterBattleContext.State()
                    {
                        MessageId = reportId
                    });
            }
            else
            {

                AppViewModel.Forms.Open(FormType.BattleResultReportForm,
                    new BattleResultContext.State()
                    {
                        MessageId = reportId
                    });
            }

            if (OnAutoReportOpen != null)
            {
                OnAutoReportOpen();
            }
        }
    }
}
