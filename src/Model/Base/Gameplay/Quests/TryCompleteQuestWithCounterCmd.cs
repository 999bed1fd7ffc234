/*
 * Wraps TryCompleteQuestCmd with a per-state attempt counter and growing waits between tries.
 * Execute looks the quest state up again and refuses while the wait for the current attempt count
 * has not passed, or once more than five attempts were made. Otherwise it stamps the start time
 * and runs the inner command, copying its result or fault into this command. Every path reports
 * OnStarting first and OnFinished last.
 */
using Assets.Model.Base.Common.Analytics;
using Assets.Model.Base.Common.Logging;
using Assets.Model.Base.Common.Misc;
using Assets.Model.Base.Gameplay.Quests.Completions;
using Assets.Model.Base.Gameplay.Quests.Data;
using Assets.Model.Base.Gameplay.Users;
using Assets.Model.Base.Gameplay.Users.Data;
using Assets.Model.Base.Network.GameServer;
using System;
using System.Linq;
using System.Reflection;

namespace Assets.Model.Base.Gameplay.Quests
{
    public class TryCompleteQuestWithCounterCmd : WrapperCmd<bool>
    {
        private static readonly ILog Log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        private const int MaxAttempts = 5;
        /// <summary>
        /// Wait before the next try, indexed by attempts already made: 20 s after one attempt, one
        /// minute after two, three minutes after three, and five minutes after four or more.
        /// </summary>
        private static readonly TimeSpan[] TimeBetweenAttempts = new[]
        {
            TimeSpan.FromSeconds(5d),
            TimeSpan.FromSeconds(20d),
            TimeSpan.FromMinutes(1),
            TimeSpan.FromMinutes(3),
            TimeSpan.FromMinutes(5)
        };

        private readonly QuestCompletionByClientCode _code;
        private readonly long _param;
        private readonly QuestStateFinder _questStateFinder = new QuestStateFinder();

        public TryCompleteQuestWithCounterCmd(QuestState questStateRef, QuestCompletionByClientCode code, long param)
            : base("TryCompleteQuestWithCounterCmd")
        {
            // The finder is given the reference now and resolves the matching state in Execute,
            // where it may come back null.
            _questStateFinder.SetObject(questStateRef);
            _code = code;
            _param = param;
        }

        public override void Execute()
        {
            Notifier.OnStarting();
            var state = _questStateFinder.GetCorrespondingObject();

            if (state == null)
            {
                Notifier.OnError();
                Notifier.OnFinished();
                return;
            }

            // A state that was never started has no LastStartedTime, so its first attempt is not
            // delayed.
            if (state.LastStartedTime != null && AppModel.ServerTime.UtcNow - state.LastStartedTime.Value < GetAttemptTimeout(state.Attempts))
            {
                Notifier.OnError();
                Notifier.OnFinished();
                return;
            }

            // Counted before the cap check, so every call that passes the wait raises Attempts
            // even when it is then refused. Example: the sixth passing call makes it 6, logs once
            // and fails; later calls reach 7 or more and fail without logging.
            state.Attempts++;

            if (state.Attempts > MaxAttempts)
            {
                if (state.Attempts == MaxAttempts + 1)
                {
                    Log.Error("Too many attempts for quest: " + state.QuestId);
                }

                Notifier.OnError();
                Notifier.OnFinished();
                return;
            }

            state.LastStartedTime = AppModel.ServerTime.UtcNow;

            // The inner command's notifier is switched to sync mode. Its Ok or error handler
            // copies the response into Dto or FaultDto before this command reports its own outcome
            // and finishes.
            new TryCompleteQuestCmd(_code, _param)
            .SwitchNotifierToSyncMode()
            .IfOk(cmd =>
            {
                var typedCmd = (TryCompleteQuestCmd) cmd;
                Dto = typedCmd.Response.Value;
                Notifier.OnOk();

                Notifier.OnFinished();
            })
            .IfError(cmd =>
            {
                FaultDto = cmd.Response.FaultDto;
                Notifier.OnError();

                Notifier.OnFinished();
            })
            .Execute();
        }

        /// <summary>
        /// Attempt counts past the end of the table reuse its last entry.
        /// </summary>
        private static TimeSpan GetAttemptTimeout(int attempt)
        {
            return attempt >= TimeBetweenAttempts.Length ? TimeBetweenAttempts.Last() : TimeBetweenAttempts[attempt];
        }
    }
}
