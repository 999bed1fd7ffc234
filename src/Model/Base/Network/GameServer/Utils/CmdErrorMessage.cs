using Assets.ViewModel.Base.Popups;

namespace Assets.Model.Base.Network.GameServer.Utils
{
    /// <summary>
    /// Text pieces and error type used to show a command error.
    /// </summary>
    public class CmdErrorMessage
    {
        public string MainMessage;
        public string ExceptionMessage;
        public string Caption;
        public ErrorType ErrorMessageType;
    }
}
