/*
 * Command classes for auth-server HTTP calls. A subclass calls Init to build and store its
 * request, then implements OnOk, or the typed OnOk, which receives the parsed Dto. BaseAuthCmd
 * turns the HttpCmd hooks into this flow. On start it notifies and asks OnStarting. On OK it
 * parses the body unless the result came from the command cache, and an error-prefixed body takes
 * the error path. On a transport error it records DNS failures and builds a FaultDto from the
 * exception. Each phase runs the virtual hook first and then the matching notifier callback, which
 * the fluent If* methods register.
 */
using Assets.Model.Base.Common.Analytics;
using Assets.Model.Base.Common.Events;
using Assets.Model.Base.Gameplay.Login;
using Assets.Model.Base.Network.GameServer.Dto;
using Assets.Model.Base.Network.GameServer.Utils;
using Assets.Model.Base.Network.HttpServer;
using Json;
using Assets.ViewModel.Base;
using Assets.Model.Base.Common.Logging;

namespace Assets.Model.Base.Network.AuthServer
{
    //----------------------------------------------------------------------------

    public abstract class AuthCmd<TIn, TOut> : BaseAuthCmd<AuthRequest<TIn>, AuthResponse<TOut>>
    {
        protected AuthCmd() {
        }

        protected AuthRequest<TIn> Init(string method, TIn data) {
            // Request must be set through Init before the command runs, because the tag, error
            // logging and request building all read it.
            return Request = new AuthRequest<TIn>(method, data);
        }
    }

    //----------------------------------------------------------------------------

    public abstract class AuthCmd<TOut> : BaseAuthCmd<AuthRequest, AuthResponse<TOut>>
    {
        protected AuthCmd() {
        }

        protected AuthRequest Init(string method) {
            return Request = new AuthRequest(method);
        }

        /// <summary>
        /// Sealed so that subclasses only see the typed result taken from Response.Dto.
        /// </summary>
        protected sealed override void OnOk() {
            OnOk(Response.Dto);
        }

        protected abstract void OnOk(TOut result);
    }

    //----------------------------------------------------------------------------

    public abstract class BaseAuthCmd<TRequest, TResponse> : HttpCmd<TRequest, TResponse>, IAuthCmd, ICmd
        where TRequest : AuthRequest
        where TResponse : AuthResponse, new()
    {
        /// <summary>
        /// Fires the callbacks registered through the If* methods; each notifier call comes after
        /// the matching virtual hook.
        /// </summary>
        protected readonly CmdNotifier<IAuthCmd> Notifier;

        protected BaseAuthCmd() {
            Notifier = new CmdNotifier<IAuthCmd>(this);
        }

        private static readonly ILog Log = LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);

        //----------------------------------------------------------------------------

        AuthRequest IAuthCmd.Request {
            get { return Request; }
        }

        AuthResponse IAuthCmd.Response {
            get { return Response; }
        }

        string ICmd.Tag {
            get { return Request.Tag; }
        }

        //----------------------------------------------------------------------------

        public BaseAuthCmd<TRequest, TResponse> SwitchNotifierToSyncMode() {
            Notifier.SwitchToSyncMode();
            return this;
        }

        /// <summary>
        /// Each registration returns this so handlers can be chained on one command.
        /// </summary>
        public BaseAuthCmd<TRequest, TResponse> IfStarting(System.Action<IAuthCmd> handler)  {
            Notifier.SetOnStarting(handler);
            return this;
        }

        public BaseAuthCmd<TRequest, TResponse> IfOk(System.Action<IAuthCmd> handler) {
            Notifier.SetOnOk(handler);
            return this;
        }

        public BaseAuthCmd<TRequest, TResponse> IfError(System.Action<IAuthCmd> handler) {
            Notifier.SetOnError(handler);
            return this;
        }

        public BaseAuthCmd<TRequest, TResponse> IfFinished(System.Action<IAuthCmd> handler) {
            Notifier.SetOnFinished(handler);
            return this;
        }

        //----------------------------------------------------------------------------

        protected abstract void OnOk();

        /// <summary>
        /// Its return value is passed straight back to HttpCmd from OnHttpStarting; the default is
        /// false.
        /// </summary>
        protected virtual bool OnStarting() {
            return false;
        }

        /// <summary>
        /// An override that doesn't call this base skips both the warning and the global error
        /// event.
        /// </summary>
        protected virtual void OnError(FaultDto faultDto) {
            Log.WarnFormat("{0}: ERROR FaultDto - {1}", Request.Tag, Response.FaultDto.ToString());
            HandleError(faultDto);
        }

        private void HandleError(FaultDto faultDto) {

            var errorEvent = new GlobalEventAuthCmdError {
                Command = this,
                Message = AppModel.Errors.GetMessage(faultDto, Common.Errors.ErrorSource.Auth),
                Notification = AppModel.Errors.NeedNotification(faultDto, Common.Errors.ErrorSource.Auth)
            };

            // With no dialog result, a restart happens only when the buttons include Relogin and
            // not Continue. An explicit Relogin restarts, Support opens the support form, and any
            // other result does nothing.
            errorEvent.ResultProcessingAction = (result) => {
                switch (result) {
                    case ViewModel.Base.Popups.DialogResult.None: {
                            if ((errorEvent.Buttons & ViewModel.Base.Popups.DialogResult.Continue) == ViewModel.Base.Popups.DialogResult.Continue) {
                            } else if ((errorEvent.Buttons & ViewModel.Base.Popups.DialogResult.Relogin) == ViewModel.Base.Popups.DialogResult.Relogin) {
                                AppViewModel.Restart();
                            }
                        }
                        break;
                    case (ViewModel.Base.Popups.DialogResult.Relogin): {
                            AppViewModel.Restart();
                        }
                        break;
                    case (ViewModel.Base.Popups.DialogResult.Support): {
                            AppViewModel.KayakoSupport.OpenSupportForm();
                        }
                        break;
                }
            };

            // The error event is queued rather than dispatched inline.
            StaticEvent.DispatchEnqueue(errorEvent);
        }

        protected virtual void OnFinished() {
        }

        //----------------------------------------------------------------------------

        sealed protected override bool OnHttpStarting() {
            Notifier.OnStarting();

            return OnStarting();
        }

        /// <summary>
        /// A result served from the command cache skips body parsing and goes straight to OnOk with
        /// the existing Response.
        /// </summary>
        sealed protected override void OnHttpOk(bool fromCommandCache = false) {
            // if not cached command execution
            if (fromCommandCache == false) {
                // A body that starts with the error prefix fills FaultDto and returns false. In
                // that case OnOk and the OK callback are not run; only the error path is.
                if (!(Response.InitJsonOnOk())) {
                    OnError_noexcept();
                    return;
                }
            }

            OnOk();
            Notifier.OnOk();
        }

        sealed protected override void OnHttpError(System.Exception e) {
            // This runs before the FaultDto is built, so the auth URL change applies to later
            // requests.
            ProcessNameResoulutionFailure(e);

            Response.InitJsonOnError(e);
            OnError_noexcept();
        }

        private void ProcessNameResoulutionFailure(System.Exception e)
        {
            var webException = e as System.Net.WebException;

            // On the first name-resolution failure the URL is reset and the flag is set. If the
            // flag is already set, the failure also marks Ip4ConnectFailure and saves it; nothing
            // here clears the flag.
            if (webException != null && webException.Status == System.Net.WebExceptionStatus.NameResolutionFailure) {
                const bool overrideCurrentUrl = true;
                AppModel.Settings.AuthServer.AuthUrl = Dependencies.Build.BuildSettings.GetCurrentServerUrl(overrideCurrentUrl);

                if (AppModel.Settings.AuthServer.NameResolutionFailure) {
                    AppModel.Settings.AuthServer.Ip4ConnectFailure = true;
                    AuthenticateUtils.SaveIp4ConnectFailure(true);
                }

                AppModel.Settings.AuthServer.NameResolutionFailure = true;
            }
        }

        sealed protected override void OnHttpFinished() {
            OnFinished_noexcept();
        }

        //----------------------------------------------------------------------------

        private void OnError_noexcept() {
            // Exceptions from an OnError override are only logged, so the error callback still
            // fires.
            try {
                OnError(Response.FaultDto);
            }
            catch (System.Exception e) {
                // Request may be null here if Init was never called, hence the null-conditional.
                Log.Error($"{Request?.Tag}: OnError() exception", e);
            }

            Notifier.OnError();
        }

        private void OnFinished_noexcept() {
            // Same pattern as the error path: an OnFinished exception is logged and the finished
            // callback still runs.
            try {
                OnFinished();
            }
            catch (System.Exception e) {
                Log.Error($"{Request?.Tag}: OnFinished() exception", e);
            }

            Notifier.OnFinished();
        }
    }

    //----------------------------------------------------------------------------
}
