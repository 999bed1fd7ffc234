/*
 * Collects quest closings into one CloseQuestsCmd and sends it after a quiet period or on demand.
 * The first AddQuest creates and executes the command and starts a one-shot 10-second timer; each
 * later AddQuest restarts that countdown, so a quest added 4 seconds in moves the send to 14
 * seconds after the first. Flush disposes the timer, sends the batch and clears both fields, so
 * the next AddQuest opens a new batch.
 */
using Assets.Model.Base.Common.Analytics;
using Assets.Model.Base.Gameplay.Quests.Data;
using Assets.Model.Base.Network.GameServer;
using System.Collections.Generic;
using System.Threading;

namespace Assets.Model.Base.Gameplay.Quests
{
    public class CloseQuestContext
    {
        private CloseQuestsCmd _cmd;
        private Timer _timer;
        private const int AutoFlushTimeoutMs = 10000;

        public void AddQuest(QuestState stateRef, List<int> selectableBonusIds = null)
        {
            using (var user = AppModel.EditUserOrUseCurrent())
            {
                if (_cmd != null)
                {
                    _timer.Change(AutoFlushTimeoutMs, Timeout.Infinite);
                }
                else
                {
                    var cmd = new CloseQuestsCmd();
                    cmd.Execute();

                    _cmd = cmd;
                    _timer = new Timer((o) => { Flush(); }, null, AutoFlushTimeoutMs, Timeout.Infinite);
                }

                _cmd.AddState(user, stateRef, selectableBonusIds);

            }
        }

        public void Flush()
        {
            // While the app is inactive the pending batch is kept for a later Flush.
            if (!AppModel.IsActive)
                return;

            using (var user = AppModel.EditUserOrUseCurrent())
            {
                if (_cmd == null) return;

                try
                {
                    _timer.Dispose();
                    _cmd.Flush(user);
                }
                finally
                {
                    _timer = null;
                    _cmd = null;
                }
            }
        }
    }
}
