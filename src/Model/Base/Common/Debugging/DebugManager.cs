/*
 * Injects artificial delays and failures into command processing for debugging. Setters arm flags
 * under a lock from any thread, and each CommandProcess call consumes them. The three one-shot
 * settings affect a single call, while the all-commands pause lasts until toggled again.
 */
using System;
using System.Reflection;
using System.Threading;
using Assets.Model.Base.Common.Errors;
using Assets.Model.Base.Common.Logging;

namespace Assets.Model.Base.Common.Debugging
{
    public class DebugManager
    {
        public static readonly ILog Log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        private readonly object _syncObject = new object();

        private bool _commandWithPause;
        private bool _commandWithPauseAndError;
        private bool _allCommandsWithPause;
        private ErrorCode? _nextLogicExceptionCode;
        
        public void SetPauseForNextCommand()
        {
            lock(_syncObject)
            {
                _commandWithPause = true;
            }
        }

        public void SetPauseAndErrorForNextCommand()
        {
            lock (_syncObject)
            {
                _commandWithPauseAndError = true;
            }
        }

        public void ToggleAllCommandsPause()
        {
            lock (_syncObject)
            {
                _allCommandsWithPause = !_allCommandsWithPause;
            }
        }

        public void SetNextLogicException(ErrorCode code)
        {
            lock (_syncObject)
            {
                _nextLogicExceptionCode = code;
            }
        }

        public void CommandProcess()
        {
            bool commandWithPause, commandWithPauseAndError, allCommandsWithPause;
            ErrorCode? nextLogicException;

            // Flags are copied and the one-shot ones cleared in one locked step, so an armed
            // setting is consumed by exactly one call even with concurrent callers. The sleeps run
            // after the lock is released, so setters do not wait on them.
            lock (_syncObject)
            {
                commandWithPause = _commandWithPause;
                commandWithPauseAndError = _commandWithPauseAndError;
                allCommandsWithPause = _allCommandsWithPause;
                nextLogicException = _nextLogicExceptionCode;

                _commandWithPause = false;
                _commandWithPauseAndError = false;
                _nextLogicExceptionCode = null;
            }

            // An armed exception code wins over every pause: with both a code and a pause armed,
            // the call throws at once without sleeping.
            if (nextLogicException.HasValue)
            {
                throw new ClientLogicException(nextLogicException.Value, "dummy error");
            }
            
            // Only one delay applies per call, and one-shot flags are cleared even when skipped:
            // with the global pause on and SetPauseForNextCommand armed, the call sleeps 2000 ms
            // and the 5000 ms request is lost.
            if (allCommandsWithPause)
            {
                Thread.Sleep(2000);
            }
            else if (commandWithPause)
            {
                Thread.Sleep(5000);
            }
            else if (commandWithPauseAndError)
            {
                Thread.Sleep(5000);
                throw new Exception("dummy error");
            }
        }

        public static void DebugHelper()
        {
        }
    }
}
