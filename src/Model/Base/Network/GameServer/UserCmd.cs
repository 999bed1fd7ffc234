using System;
using Assets.Model.Base.Gameplay;
using Assets.Model.Base.Gameplay.Normalization;
using Assets.Model.Base.Network.GameServer.Dto;

namespace Assets.Model.Base.Network.GameServer
{
    /// <summary>
    /// A user command with no input and no output value.
    /// </summary>
    public class UserCmd : BaseUserCmd<Void, Void>
    {
        protected UserRequest<Void> Init(string method)
        {
            return Request = new UserRequest<Void>(method, null);
        }
    }


    public class UserCmdNoResult<TIn> : BaseUserCmd<TIn, Void>
    {
        protected UserRequest<TIn> Init(string method, TIn data)
        {
            return Request = new UserRequest<TIn>(method, data);
        }
    }


    /// <summary>
    /// Passes the response value to typed full-refresh and partial-refresh hooks.
    /// </summary>
    public class UserCmd<TOut> : BaseUserCmd<Void, TOut>
    {
        protected UserRequest<Void> Init(string method)
        {
            return Request = new UserRequest<Void>(method, null);
        }

        protected virtual void OnOkFull(TOut output)
        {
        }

        protected virtual void OnOkPartial(TOut output)
        {
        }

        protected sealed override void OnOkFull()
        {
            OnOkFull(Response.Value);
        }

        protected sealed override void OnOkPartial()
        {
            OnOkPartial(Response.Value);
        }
    }


    public class UserCmd<TIn, TOut> : BaseUserCmd<TIn, TOut>
    {
        protected UserRequest<TIn> Init(string method, TIn data)
        {
            return Request = new UserRequest<TIn>(method, data);
        }

        protected virtual void OnOkFull(TOut output)
        {
        }

        protected virtual void OnOkPartial(TOut output)
        {
        }

        protected sealed override void OnOkFull()
        {
            OnOkFull(Response.Value);
        }

        protected sealed override void OnOkPartial()
        {
            OnOkPartial(Response.Value);
        }
    }


    public class BaseUserCmd<TIn, TOut> : BaseGameCmd<UserRequest<TIn>, UserResponse<TOut>>
    {
        protected virtual void OnOkFull()
        {
        }

        protected virtual void OnOkPartial()
        {
        }

        /// <summary>
        /// The command's full or partial hook runs first, and normalization comes after it, so the
        /// intermediate user state is never normalized.
        /// </summary>
        protected sealed override void OnOk()
        {
            // Before OnOkFull() to avoid processing of intermediate user state
            if (Response.FullUserRefresh)
            {
                OnOkFull();
            }
            else
            {
                OnOkPartial();
            }

            AppModel.NormalizeUser();
        }
    }
}
