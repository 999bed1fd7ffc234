using Assets.Model.Base.Common.Notification;
using Assets.Model.Base.Network.GameServer.Dto;
using Assets.Model.Base.Network.GameServer.Utils;
using Assets.ViewModel.Base.Popups;

namespace Assets.Model.Base.Common.Errors.Handlers
{
    /// <summary>
    /// Базовый класс для классов, обрабатывающих ошибки, сгенерированные запросом на cmd сервер.
    /// </summary>
    public abstract class ErrorHandler
    {
        /// <summary>
        /// Возвращает, способен ли обработчик обработать данную ошибку.
        /// </summary>
        public abstract bool CanProcess(FaultDto faultDto);

        /// <summary>
        /// Возвращает сообщение для показа пользователю.
        /// </summary>
        public abstract CmdErrorMessage GetMessage(FaultDto faultDto, ErrorSource source);

        /// <summary>
        /// Возвращает возможные пользовательские действия.
        /// </summary>
        public abstract DialogResult GetButtons(FaultDto faultDto, ErrorSource source, bool forceRelogin);

        /// <summary>
        /// Требуется ли показать нативный попап.
        /// </summary>
        public virtual bool NeedNativePopup(FaultDto faultDto, ErrorSource source)
        {
            return false;
        }

        /// <summary>
        /// Требуется ли добавить нотификацию в очередь.
        /// </summary>
        public virtual bool NeedNotification(FaultDto faultDto, ErrorSource source)
        {
            return false;
        }

        /// <summary>
        /// Требуется ли применить TransitionNotification.
        /// </summary>
        public virtual NotificationTransitionType? Transition(FaultDto faultDto, ErrorSource source)
        {
            return null;
        }

        /// <summary>
        /// Выполняет ли обработчик остановку модели в данной ошибке.
        /// </summary>
        public virtual bool ShouldSuspendModel(FaultDto faultDto, ErrorSource source, bool forceRelogin)
        {
            return false;
        }

        /// <summary>
        /// Cбрасывает внутреннее состояние для нового сеанса.
        /// </summary>
        public virtual void Clear() { }

        /// <summary>
        /// Uses server time while the app model is active and the device clock otherwise. The label
        /// on the line says which one was used.
        /// </summary>
        protected static string GetUserInfo()
        {
            var time = AppModel.IsActive
                ? AppModel.ServerTime.UtcNow
                : System.DateTime.UtcNow;

            var timeType = AppModel.IsActive
                ? " UTC (server)\n"
                : " UTC (client)\n";

            // Example: "2024-01-02 03:04:05 UTC (server)" followed by a newline and the settings
            // info.
            return time.ToString("yyyy-MM-dd HH:mm:ss") + timeType + AppModel.Settings.ToUserInfoString();
        }

        /// <summary>
        /// Builds the text from the logic code, when it is not zero, and the innermost exception
        /// message. The two are joined with no separator, so "LogicCode:5" runs straight into the
        /// message.
        /// </summary>
        protected static string GetExceptionMessage(FaultDto faultDto)
        {
            var exceptionMessage = string.Empty;
            if (faultDto.Code != 0)
            {
                exceptionMessage += string.Format("LogicCode:{0}", faultDto.Code);
            }

            var e = faultDto.Exception;
            // A fault without an exception gives only the code part, or an empty string when the
            // code is 0.
            if (e == null) return exceptionMessage;

            // extract innermost exception
            while (e.InnerException != null)
            {
                e = e.InnerException;
            }

            exceptionMessage += e.Message;
            return exceptionMessage;
        }
    }
}
