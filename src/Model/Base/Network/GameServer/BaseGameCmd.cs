using System;
using System.Linq;
using System.Reflection;
using Assets.Model.Base.Common.Analytics;
using Assets.Model.Base.Common.Errors;
using Assets.Model.Base.Common.Events;
using Assets.Model.Base.Common.Logging;
using Assets.Model.Base.Common.Settings;
using Assets.Model.Base.Gameplay.Login;
using Assets.Model.Base.Network.GameServer.Dto;
using Assets.Model.Base.Network.GameServer.Utils;
using Assets.Model.Base.Network.HttpServer;
using Assets.Model.Base.Network.HttpServer.Utils;
using Assets.ViewModel.Base;
using Assets.ViewModel.Base.Popups;

namespace Assets.Model.Base.Network.GameServer
{
    public abstract class BaseGameCmd<TRequest, TResponse> : HttpCmd<TRequest, TResponse>, IGameCmd where TRequest : GameRequest where TResponse : GameResponse, new()
    {
        private static readonly ILog Log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        protected static ServerConnectionStatus GameConnectionStatus = new ServerConnectionStatus();

        private bool _ignoreSession;
        protected readonly CmdNotifier<IGameCmd> Notifier;
        protected EventCategory EventCategory;

        protected BaseGameCmd()
        {
            AllowHttpRetry = true;
            Notifier = new CmdNotifier<IGameCmd>(this);
        }

        GameRequest IGameCmd.Request
        {
            get { return (GameRequest)Request; }
        }

        GameResponse IGameCmd.Response
        {
            get { return (GameResponse)Response; }
        }

        string ICmd.Tag
        {
            get { return Request.Tag; }
        }

        int IGameCmd.Session { get; set; }

        bool IGameCmd.IgnoreSession
        {
            get { return _ignoreSession; }
        }

        public EventCategory Category
        {
            get { return EventCategory; }
        }

        public BaseGameCmd<TRequest, TResponse> SwitchNotifierToSyncMode()
        {
            Notifier.SwitchToSyncMode();
            return this;
        }

        public BaseGameCmd<TRequest, TResponse> IgnoreSession()
        {
            _ignoreSession = true;
            return this;
        }

        public BaseGameCmd<TRequest, TResponse> IfStarting(Action<IGameCmd> handler)
        {
            Notifier.SetOnStarting(handler);
            return this;
        }

        public BaseGameCmd<TRequest, TResponse> IfOk(Action<IGameCmd> handler)
        {
            Notifier.SetOnOk(handler);
            return this;
        }

        public BaseGameCmd<TRequest, TResponse> IfError(Action<IGameCmd> handler)
        {
            Notifier.SetOnError(handler);
            return this;
        }

        public BaseGameCmd<TRequest, TResponse> IfFinished(Action<IGameCmd> handler)
        {
            Notifier.SetOnFinished(handler);
            return this;
        }

        protected abstract void OnOk();

        protected virtual bool OnStarting()
        {
            return false;
        }

        protected virtual void OnError(FaultDto faultDto)
        {
            Log.WarnFormat("{0}: ERROR,{4} FaultDto - {1}\n{2}/{3}", Request.Tag, Response.FaultDto.ToString(),
                           GameConnectionStatus.ErrorsInRaw, 3, ExplicitlyAborted ? "explicit" : string.Empty);
            if (ExplicitlyAborted)
                return;
            HandleError(faultDto, ErrorSource.GameCommand);
        }

        protected virtual void OnFinished()
        {
        }

        protected void HandleError(FaultDto faultDto, ErrorSource source, bool handleIfReloginOnly = false)
        {
            var reloginRequired = GameConnectionStatus.IsReloginRequired();
            if (source != ErrorSource.AutoRefresh)
                reloginRequired |= faultDto.ErrorCode == ErrorCode.AnotherUserSessionIsActive;

            if (handleIfReloginOnly && !reloginRequired)
                return;

            var nativePopup = AppModel.Errors.NeedNativePopup(faultDto, source);

            if (nativePopup && HttpCmd.CommandsPendingForRery.Any())
                return; // will be handled in batch

            if (AppModel.Errors.ShouldSuspendModel(faultDto, source, reloginRequired))
            {
                Log.Error("Can't proceed without relogin. Suspending model");
                AppModel.MainThread.DispatchOrEnqueue("SuspendModelByError", AppModel.Suspend);
            }

            var errorEvent = new GlobalEventGameCmdError()
            {
                Command = this,
                Message = AppModel.Errors.GetMessage(faultDto, source),
                Buttons = AppModel.Errors.GetButtons(faultDto, source, reloginRequired),
                NativePopup = nativePopup,
                Notification = AppModel.Errors.NeedNotification(faultDto, source),
                TransitionType = AppModel.Errors.Transition(faultDto, source),
            };

            errorEvent.ResultProcessingAction = result =>
            {
                switch (result)
                {
                    case DialogResult.None:
                        if ((errorEvent.Buttons & DialogResult.Continue) == DialogResult.Continue)
                            break;
                        if ((errorEvent.Buttons & DialogResult.Relogin) == DialogResult.Relogin)
                            AppViewModel.Restart();
                        break;
                    case DialogResult.Relogin:
                        AppViewModel.Restart();
                        break;
                    case DialogResult.Support:
                        AppViewModel.KayakoSupport.OpenSupportForm();
                        break;
                }
            };

            StaticEvent.DispatchEnqueue(errorEvent);
        }

        public override void Execute()
        {
            if (!GameCmdCoordinator.TryAddCommand(this))
            {
                Log.WarnFormat("Command not executed. [Command: {0}]", ((ICmd)this).Tag);
                return;
            }
            base.Execute();
        }

        #region private bullshit

        protected sealed override bool OnHttpStarting()
        {
            EventAnalytics.LogEvent(AppModel.Analytics, this);
            AppModel.Blocker.IncRef(Category);
            try
            {
                return OnStarting();
            }
            finally
            {
                Notifier.OnStarting();
            }
        }

        protected sealed override void OnHttpOk(bool fromCommandCahce = false)
        {
            if (!GameCmdCoordinator.IsCurrentSession(this))
                return;
            GameConnectionStatus.OnHttpOk();
            if (!fromCommandCahce && !Response.InitJsonOnOk(Request))
                {OnError_noexcept(); return;}
            OnOk();
            Notifier.OnOk();
        }

        protected sealed override void OnHttpError(Exception e)
        {
            if (!GameCmdCoordinator.IsCurrentSession(this))
                return;
            if (!ExplicitlyAborted && !(e is ClientLogicException))
            // explicit - User cancel loading (e.g. while application closing); ClientLogicException - client side error
                GameConnectionStatus.OnHttpError();
            Response.InitJsonOnError(Request, e);
            OnError_noexcept();
        }

        protected sealed override void OnHttpFinished()
        {
            GameCmdCoordinator.RemoveCommand(this);
            if (!GameCmdCoordinator.IsCurrentSession(this))
                return;

            OnFinished_noexcept();
            AppModel.Blocker.DecRef(Category);
        }

        private void OnError_noexcept()
        {
            try
            {
                OnError(Response.FaultDto);
            }
            catch (Exception e)
            {
                Log.Error(string.Format("{0}: OnError() exception", Request == null ? null : Request.Tag), e);
            }
            Notifier.OnError();
        }

        private void OnFinished_noexcept()
        {
            try
            {
                OnFinished();
            }
            catch (Exception e)
            {
                Log.Error(string.Format("{0}: OnFinished() exception", Request == null ? null : Request.Tag), e);
            }
            Notifier.OnFinished();
        }

        #endregion
    }
}
