using System;
using System.Collections.Generic;
using System.Threading;
using Assets.Model.Base.Common.Logging;
using Assets.Model.Base.Network.HttpServer;
using UnityEngine;

namespace Assets.Model.Base.Network.GameServer
{
    public static class GameCmdCoordinator
    {
        private static readonly ILog Log = LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);
        private static readonly TimeSpan AbortTimeout = TimeSpan.FromSeconds(3);

        private static readonly ManualResetEvent AbortEvent = new ManualResetEvent(true);

        private static readonly object SyncObject = new object();
        private static readonly List<IGameCmd> RunningCommands = new List<IGameCmd>();

        private static volatile bool _commandsStartBlocked;
        private static volatile int _session;

        public static bool TryAddCommand(IGameCmd command)
        {
            try
            {
                lock (SyncObject)
                {
                    if (_commandsStartBlocked)
                        return false;

                    command.Session = _session;
                    RunningCommands.Add(command);

                    if(RunningCommands.Count > 0)
                        AbortEvent.Reset();
                    return true;
                }
            }
            catch(Exception e)
            {
                Log.Error("TryAddCommand() exception", e);
                return true;
            }
        }

        public static void RemoveCommand(IGameCmd command)
        {
            try
            {
                lock (SyncObject)
                {
                    if (!RunningCommands.Remove(command))
                        Log.ErrorFormat("GameCmdCoordinator.RemoveCommand: can't remove command from list");
                    if (RunningCommands.Count == 0)
                        AbortEvent.Set();
                }
            }
            catch (Exception e)
            {
                Log.Error("RemoveCommand() exception", e);
            }
        }

        public static void AbortCommands()
        {
            try
            {
                lock (SyncObject)
                {
                    _session++;
                    _commandsStartBlocked = true;
                    var commandsToAbort = RunningCommands.ToArray();
                    foreach (var v in commandsToAbort)
                        v.Abort();
                    AppModel.Blocker.Reset();
                }

                AbortEvent.WaitOne(AbortTimeout);
            }
            catch (Exception e)
            {
                Log.Error("AbortCommands() exception", e);
            }
            finally
            {
                Reset();
            }
        }

        private static void Reset()
        {
            try
            {
                HttpCmd.ClearPendingCommands();
                lock (SyncObject)
                {
                    RunningCommands.Clear();
                    AbortEvent.Set();
                    _commandsStartBlocked = false;
                }
            }
            catch (Exception e)
            {
                Log.Error("Reset() exception", e);
            }
        }

        public static bool IsCurrentSession(IGameCmd command)
        {
            return command.IgnoreSession || command.Session == _session;
        }
    }
}
