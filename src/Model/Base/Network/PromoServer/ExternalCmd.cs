/*
 * Base for commands that fetch from an external URL and deliver a typed response. A subclass calls
 * Init with a URL to create the request, and callers chain IfStarting, IfOk, IfError and
 * IfFinished to register handlers on Notifier. Each sealed override of an HttpCmd hook first runs
 * the subclass's virtual hook and then notifies the registered handler. The error and finished
 * paths catch and log exceptions from the subclass hook so that the notifier still fires.
 */
using System.Reflection;
using Assets.Model.Base.Common.Logging;
using Assets.Model.Base.Network.GameServer.Dto;
using Assets.Model.Base.Network.GameServer.Utils;
using Assets.Model.Base.Network.HttpServer;
using Assets.Model.Base.Network.HttpServer.Utils;
using UnityEngine;

namespace Assets.Model.Base.Network.PromoServer
{
    public abstract class ExternalCmd<TOutput> : 
        HttpCmd<ExternalRequest, ExternalResponse<TOutput>>, ICmd
    {
        private static readonly ILog Log =
            LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        /// <summary>
        /// Static in a generic class, so one counter is shared by all commands with the same
        /// TOutput, but commands with a different TOutput each get their own.
        /// </summary>
        protected static ServerConnectionStatus GameConnectionStatus = new ServerConnectionStatus();
        protected readonly CmdNotifier<ExternalCmd<TOutput>> Notifier;

        protected ExternalCmd()
        {
            Notifier = new CmdNotifier<ExternalCmd<TOutput>>(this);
        }

        protected abstract void OnOk();

        protected ExternalRequest Init(string url)
        {
            // Stores the new request in Request and also returns it, so the subclass can set Ifa
            // or Aid before sending.
            return Request = new ExternalRequest(url);
        }

        public string Tag
        {
            get { return Request.Tag; }
        }

        /// <summary>
        /// Each If method returns this so that registrations can be chained.
        /// </summary>
        public ExternalCmd<TOutput> IfStarting(System.Action<ExternalCmd<TOutput>> handler)
        {
            Notifier.SetOnStarting(handler);
            return this;
        }

        public ExternalCmd<TOutput> IfOk(System.Action<ExternalCmd<TOutput>> handler)
        {
            Notifier.SetOnOk(handler);
            return this;
        }

        public ExternalCmd<TOutput> IfError(System.Action<ExternalCmd<TOutput>> handler)
        {
            Notifier.SetOnError(handler);
            return this;
        }

        public ExternalCmd<TOutput> IfFinished(System.Action<ExternalCmd<TOutput>> handler)
        {
            Notifier.SetOnFinished(handler);
            return this;
        }

        protected virtual bool OnStarting()
        {
            return false;
        }

        protected virtual void OnError(FaultDto faultDto)
        {
            // Logs the fault together with the current error count and MaxErrorsInRow.
            Log.WarnFormat("{0}: ERROR, FaultDto - {1}\n{2}/{3}", Request.Tag, Response.FaultDto.ToString(),
                GameConnectionStatus.ErrorsInRaw, ServerConnectionStatus.MaxErrorsInRow);
        }

        protected virtual void OnFinished()
        {
        }

        protected sealed override bool OnHttpStarting()
        {
            // The finally block makes Notifier.OnStarting run even if OnStarting throws. The
            // exception still propagates.
            try
            {
                return OnStarting();
            }
            finally
            {
                Notifier.OnStarting();
            }
        }

        protected sealed override void OnHttpOk(bool fromCommandCache = false)
        {
            // Replies from the command cache skip JSON handling and go straight to OnOk. Otherwise
            // a false result from InitJsonOnOk, meaning a fault reply, takes the error path.
            // Exceptions from InitJsonOnOk, such as null text or a parse failure, are not caught
            // here.
            if (!fromCommandCache && !Response.InitJsonOnOk(Request))
            {
                OnError_noexcept();
            }

            else
            {
                OnOk();
                Notifier.OnOk();
            }
        }

        protected sealed override void OnHttpError(System.Exception e)
        {
            // Builds the FaultDto from the transport exception before OnError reads it.
            Response.InitJsonOnError(Request, e);
            OnError_noexcept();
        }

        protected override void OnHttpFinished()
        {
            OnFinished_noexcept();
        }

        private void OnError_noexcept()
        {
            // A throwing subclass OnError is logged and swallowed, so Notifier.OnError always runs
            // afterwards.
            try
            {
                OnError(Response.FaultDto);
            }
            catch (System.Exception e)
            {
                Log.Error(string.Format("{0}: OnError() exception", Request?.Tag), e);
            }
            Notifier.OnError();
        }

        private void OnFinished_noexcept()
        {
            // Same rule for OnFinished: the exception is logged, then Notifier.OnFinished still
            // runs.
            try
            {
                OnFinished();
            }
            catch (System.Exception e)
            {
                Log.Error(string.Format("{0}: OnFinished() exception", Request?.Tag), e);
            }
            Notifier.OnFinished();
        }
    }
}
