using System;
using Assets.Model.Base.Common.Notification;
using Assets.Model.Base.Network.AuthServer;
using Assets.Model.Base.Network.GameServer.Dto;
using Assets.ViewModel.Base.Popups;

namespace Assets.Model.Base.Network.GameServer.Utils
{
    public abstract class GlobalEventCmdError
    {
        public CmdErrorMessage Message;
        public DialogResult Buttons = DialogResult.Continue;
        /// <summary>
        /// Duration in milliseconds.
        /// </summary>
        public int TimeoutMs;
        public bool NativePopup;
        public bool Notification;
        public NotificationTransitionType? TransitionType;
        public ButtonContext.AlertButtonData[] ButtonsData;
        /// <summary>
        /// Called with the button the user chose.
        /// </summary>
        public Action<DialogResult> ResultProcessingAction; // Action after processing user answer
    }

    public class GlobalEventAuthCmdError : GlobalEventCmdError
    {
        public IAuthCmd Command;


        /// <summary>
        /// Tag and FaultDto give null when the command or its response is missing, rather than
        /// throwing.
        /// </summary>
        public string Tag
        {
            get { return Command == null ? null : Command.Tag; }
        }

        public FaultDto FaultDto
        {
            get { return (Command == null || Command.Response == null) ? null : Command.Response.FaultDto; }
        }
    }

    /// <summary>
    /// Same as the auth variant, but for game server commands.
    /// </summary>
    public class GlobalEventGameCmdError : GlobalEventCmdError
    {
        public IGameCmd Command;


        public string Tag
        {
            get { return Command == null ? null : Command.Tag; }
        }

        public FaultDto FaultDto
        {
            get { return (Command == null || Command.Response == null) ? null : Command.Response.FaultDto; }
        }
    }
}
