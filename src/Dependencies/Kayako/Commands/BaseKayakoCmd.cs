using System;
using System.Reflection;
using System.Threading;
using Assets.Model.Base.Common.Logging;
using Assets.Model.Base.Network.GameServer.Utils;

namespace Assets.Dependencies.Kayako.Commands
{
    /// <summary>
    /// A call to the help desk. Execute runs Action on a pool thread, since the client blocks until
    /// the desk answers; the If* handlers are then called on the thread that made the command. An
    /// exception from Action ends the command with an error and is logged.
    /// </summary>
    public abstract class BaseKayakoCmd : ICmd
    {
        private static readonly ILog Log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        private readonly CmdNotifier<BaseKayakoCmd> _notifier;

        protected BaseKayakoCmd(string tag)
        {
            Tag = tag;
            _notifier = new CmdNotifier<BaseKayakoCmd>(this);
        }

        public string Tag { get; private set; }

        protected abstract void Action();

        public BaseKayakoCmd IfOk(Action<BaseKayakoCmd> handler)
        {
            _notifier.SetOnOk(handler);
            return this;
        }

        public BaseKayakoCmd IfFinished(Action<BaseKayakoCmd> handler)
        {
            _notifier.SetOnFinished(handler);
            return this;
        }

        public void Execute()
        {
            _notifier.OnStarting();
            ThreadPool.QueueUserWorkItem(_ => Run());
        }

        private void Run()
        {
            try
            {
                Action();
                _notifier.OnOk();
            }
            catch (Exception e)
            {
                Log.Warn(string.Format("{0}: help desk call failed", Tag), e);
                _notifier.OnError();
            }
            _notifier.OnFinished();
        }
    }
}
