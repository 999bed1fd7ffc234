/*
 * Classifies a command fault by picking the first handler that accepts it, then forwards each
 * question to that handler: message, buttons, native popup, notification, transition and model
 * suspension. The handler is chosen again on every call rather than cached.
 */
using Assets.Model.Base.Common.Errors.Handlers;
using Assets.Model.Base.Common.Notification;
using Assets.Model.Base.Network.GameServer.Dto;
using Assets.Model.Base.Network.GameServer.Utils;
using Assets.ViewModel.Base.Popups;

namespace Assets.Model.Base.Common.Errors
{
    public class ErrorManager
    {
        public string SocialData;
        public string UserData;

        private readonly ErrorHandler _unknownErrorHandler = new UnknownErrorHandler();

        /// <summary>
        /// Order matters because the first match wins: a WebException fault accepted by
        /// ConnectionErrorHandler never reaches the logic handlers, even if they would also accept
        /// it.
        /// </summary>
        private readonly ErrorHandler[] _handlers =
            {
                new ConnectionErrorHandler(),
                new ServerErrorHandler(),
                new SpecificLogicErrorHandler(),
                new LogicErrorHandler()
            };

        public CmdErrorMessage GetMessage(FaultDto faultDto, ErrorSource source)
        {
            var handler = ResolveHandler(faultDto);
            return handler.GetMessage(faultDto, source);
        }

        public DialogResult GetButtons(FaultDto faultDto, ErrorSource source, bool forceRelogin = false)
        {
            var handler = ResolveHandler(faultDto);
            return handler.GetButtons(faultDto, source, forceRelogin);
        }

        public bool NeedNativePopup(FaultDto faultDto, ErrorSource source)
        {
            var handler = ResolveHandler(faultDto);
            return handler.NeedNativePopup(faultDto, source);
        }

        public bool NeedNotification(FaultDto faultDto, ErrorSource source)
        {
            var handler = ResolveHandler(faultDto);
            return handler.NeedNotification(faultDto, source);
        }

        public NotificationTransitionType? Transition(FaultDto faultDto, ErrorSource source)
        {
            var handler = ResolveHandler(faultDto);
            return handler.Transition(faultDto, source);
        }

        /// <summary>
        /// Выполняет ли обработчик остановку модели в данной ошибке.
        /// </summary>
        public bool ShouldSuspendModel(FaultDto faultDto, ErrorSource source, bool forceRelogin)
        {
            var handler = ResolveHandler(faultDto);
            return handler.ShouldSuspendModel(faultDto, source, forceRelogin);
        }

        /// <summary>
        /// Resets the fallback handler as well as every listed one, so state kept by any of them
        /// does not carry into a new session.
        /// </summary>
        public void Clear()
        {
            _unknownErrorHandler.Clear();

            foreach (var handler in _handlers)
            {
                handler.Clear();
            }
        }

        private ErrorHandler ResolveHandler(FaultDto faultDto)
        {
            foreach (var handler in _handlers)
            {
                if (handler.CanProcess(faultDto))
                {
                    return handler;
                }
            }

            // Faults that no listed handler accepts go to UnknownErrorHandler, so callers always
            // get a handler and never null.
            return _unknownErrorHandler;
        }
    }
}
