using System;
using Assets.Model.Base.Network.GameServer.Dto;
using Assets.Model.Base.Network.GameServer.Utils;

namespace Assets.Model.Base.Network.GameServer
{
    /// <summary>
    /// A command made of other commands, with no result of its own; Execute drives the notifier
    /// (OnStarting, then OnOk or OnError, then OnFinished) and records the first fault.
    /// </summary>
    public abstract class WrapperCmd : ICmd
    {
        protected readonly CmdNotifier<WrapperCmd> Notifier;

        protected WrapperCmd(string tag)
        {
            Tag = tag;
            Notifier = new CmdNotifier<WrapperCmd>(this);
        }

        public string Tag { get; private set; }

        public FaultDto FaultDto { get; protected set; }

        public abstract void Execute();

        public WrapperCmd SwitchNotifierToSyncMode()
        {
            Notifier.SwitchToSyncMode();
            return this;
        }

        public WrapperCmd IfStarting(Action<WrapperCmd> handler)
        {
            Notifier.SetOnStarting(handler);
            return this;
        }

        public WrapperCmd IfOk(Action<WrapperCmd> handler)
        {
            Notifier.SetOnOk(handler);
            return this;
        }

        public WrapperCmd IfError(Action<WrapperCmd> handler)
        {
            Notifier.SetOnError(handler);
            return this;
        }

        public WrapperCmd IfFinished(Action<WrapperCmd> handler)
        {
            Notifier.SetOnFinished(handler);
            return this;
        }
    }

    /// <summary>
    /// A command made of other commands whose result is Dto. OnOk and OnError end it.
    /// </summary>
    public abstract class WrapperCmd<TOut> : ICmd
    {
        protected readonly CmdNotifier<WrapperCmd<TOut>> Notifier;

        protected WrapperCmd(string tag)
        {
            Tag = tag;
            Notifier = new CmdNotifier<WrapperCmd<TOut>>(this);
        }

        public string Tag { get; private set; }

        public TOut Dto { get; protected set; }

        public FaultDto FaultDto { get; protected set; }

        public abstract void Execute();

        public WrapperCmd<TOut> IfStarting(Action<WrapperCmd<TOut>> handler)
        {
            Notifier.SetOnStarting(handler);
            return this;
        }

        public WrapperCmd<TOut> IfOk(Action<WrapperCmd<TOut>> handler)
        {
            Notifier.SetOnOk(handler);
            return this;
        }

        public WrapperCmd<TOut> IfFinished(Action<WrapperCmd<TOut>> handler)
        {
            Notifier.SetOnFinished(handler);
            return this;
        }

        /// <summary>
        /// Ends the command with success.
        /// </summary>
        protected void OnOk()
        {
            Notifier.OnOk();
            Notifier.OnFinished();
        }

        /// <summary>
        /// Ends the command with the given fault (null when there is none to give).
        /// </summary>
        protected void OnError(FaultDto faultDto)
        {
            FaultDto = faultDto;
            Notifier.OnError();
            Notifier.OnFinished();
        }
    }
}
