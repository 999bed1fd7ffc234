using System;
using Assets.Dependencies.Utility;
using Assets.Model.Base.Common.Threads;

namespace Assets.Model.Base.Network.GameServer
{
    /// <summary>
    /// Serializes edit commands: at most one runs, and the rest wait in order. Background game
    /// commands are disallowed while any edit command is running or queued.
    /// </summary>
    public class UserEditCmdQueue
    {
        readonly ThreadSafeQueue<IUserEditCmdQueueable> _pendingQueue = new ThreadSafeQueue<IUserEditCmdQueueable>();

        IUserEditCmdQueueable _executingCommand;

        /// <summary>
        /// If there is a command executing at this moment it offers newCmd for execution.
        /// Otherwise it will execute newCmd immediately.
        /// </summary>
        /// <param name="command">Command being placed into queue. ExecuteImpl() of this command will be eventually 
        /// called by queue.</param>
        public void ExecuteOrEnqueue(IUserEditCmdQueueable command)
        {
            if (command == null)
            {
                return;
            }

            if (CurrentlyExecuting())
            {
                _pendingQueue.Enqueue(command);
            }
            else
            {
                AppModel.BackgroundGameCmdAllowed = false;
                Execute(command);
            }
        }

        /// <summary>
        /// Takes next pending command and executes it.
        /// </summary>
        public void TryExecuteNextCommand()
        {
            // Cleared first so that the command which just finished is not seen as still running.
            _executingCommand = null;

            if (_pendingQueue.Count == 0)
            {
                AppModel.BackgroundGameCmdAllowed = true;
                return;
            }

            // Non-empty was checked just above, so Dequeue has an item to return.
            Execute(_pendingQueue.Dequeue()); // command exists for sure
        }

        /// <summary>
        /// Calls Cancel on all queued commands.
        /// </summary>
        public void CancelPendingCommands()
        {
            // The running command is reset, not undone, and is dropped, so its later OnFinished
            // finds an empty slot.
            if (_executingCommand != null)
            {
                _executingCommand.ResetImpl();
                _executingCommand = null;
            }

            DequeueAll(CancelCommand);
        }

        /// <summary>
        /// Asks queue to undo changes made by currently executing command.
        /// </summary>
        public void TryUndoExecutingCommand()
        {
            if (!CurrentlyExecuting())
            {
                return;
            }

            _executingCommand.UndoImpl();
        }


        /// <summary>
        /// Initiates asynchronous command execution.
        /// </summary>
        /// <param name="command">Command to execute.</param>
        void Execute(IUserEditCmdQueueable command)
        {
            _executingCommand = command;
            _executingCommand.ExecuteImpl();
        }

        bool CurrentlyExecuting()
        {
            return _executingCommand != null;
        }

        void DequeueAll(Action<IUserEditCmdQueueable> forEachAction)
        {
            _pendingQueue.DequeueAll(forEachAction);
            AppModel.BackgroundGameCmdAllowed = true;
        }

        static void CancelCommand(IUserEditCmdQueueable command)
        {
            command.CancelImpl();
        }
    }
}
