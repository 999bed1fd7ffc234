using System;
using Assets.Model.Base.Gameplay;
using Assets.Model.Base.Gameplay.Normalization;
using Assets.Model.Base.Network.GameServer.Dto;

namespace Assets.Model.Base.Network.GameServer
{
    /// <summary>
    /// User edit command that awaits for server response before it applies changes 
    /// to local user model to ensure model consistency.
    /// </summary>
    public abstract class UserEditCmd<TOut> : UserEditCmd<Void, TOut>
    {
        protected UserRequest<Void> Init(string method)
        {
            return Request = new UserRequest<Void>(method, null);
        }
        
        /// <summary> Checks if command may be executed against given user context; throws ValidationError otherwise. </summary>
        protected virtual void Validate(UserReadContext user)
        {
        }

        /// <summary> Runs before command request is sent. </summary>
        protected virtual void PreEdit(UserEditContext user)
        {
        }

        /// <summary> Runs when partial user refresh is received. </summary>
        protected virtual void Edit(UserEditContext user, TOut output)
        {
        }

        /// <summary> 
        /// Runs when full user refresh is received.
        /// </summary>
        protected virtual void EditOnFullUserRefresh(UserEditContext user, TOut output)
        {
        }

        /// <summary> Runs when command fails due to server error. Return true to request full refresh. </summary>
        protected virtual bool Undo(UserEditContext user)
        {
            return false;
        }


        protected sealed override void Validate(UserReadContext user, Void input)
        {
            Validate(user);
        }

        protected sealed override void PreEdit(UserEditContext user, Void input)
        {
            PreEdit(user);
        }

        protected sealed override void Edit(UserEditContext user, Void input, TOut output)
        {
            Edit(user, output);
        }

        protected sealed override void EditOnFullUserRefresh(UserEditContext user, Void input, TOut output)
        {
            EditOnFullUserRefresh(user, output);
        }

        protected sealed override bool Undo(UserEditContext user, Void input)
        {
            return Undo(user);
        }
    }


    /// <summary>
    /// User edit command that applies changes to local user model immediately 
    /// when it is being executed and undoes changes if server request fails.
    /// </summary>
    public abstract class UserEditCmd<TIn, TOut> : UserCmd<TIn, TOut>, IUserEditCmdQueueable
    {
        bool _isUiBlocker;

        bool IUserEditCmdQueueable.IsUiBlocker
        {
            get { return _isUiBlocker; }
        }

        void IUserEditCmdQueueable.ExecuteImpl()
        {
            ExecuteImpl();
        }

        void IUserEditCmdQueueable.UndoImpl()
        {
            using (var user = AppModel.EditUser())
            {
                // Full normalization is switched on before Undo runs so that the reverted model is
                // fully normalized.
                Normalizer.SetMode(user, NormalizationMode.Full, true);
                if (Undo(user, Request.Value))
                {
                    AppModel.ServerRequestResponse.SetFullRefresh();
                }
            }
        }

        void IUserEditCmdQueueable.CancelImpl()
        {
            Notifier.OnCancelled();
        }

        void IUserEditCmdQueueable.ResetImpl()
        {
            using (var user = AppModel.EditUser())
            {
                Normalizer.SetMode(user, NormalizationMode.Full, true);
            }
        }


        /// <summary> Forces UserEdit command to show network spinner while it's executing unless
        /// there's another UserEdit command is being executed at the moment. </summary>
        public UserEditCmd<TIn, TOut> BlockUi()
        {
            _isUiBlocker = true;
            return this;
        }

        public UserEditCmd<TIn, TOut> IfCancelled(Action<IGameCmd> handler)
        {
            Notifier.SetOnCancelled(handler);
            return this;
        }

        public UserEditCmd<TIn, TOut> IfCancelledOrError(Action<IGameCmd> handler)
        {
            Notifier.SetOnCancelled(handler);
            Notifier.SetOnError(handler);
            return this;
        }


        /// <summary> Checks if command may be executed against given user context; throws ValidationError otherwise. </summary>
        protected virtual void Validate(UserReadContext user, TIn input)
        {
        }

        /// <summary> Runs before command request is sent. </summary>
        protected virtual void PreEdit(UserEditContext user, TIn input)
        {
        }

        /// <summary> Runs when partial user refresh is received. </summary>
        protected virtual void Edit(UserEditContext user, TIn input, TOut output)
        {
        }

        /// <summary> 
        /// Runs when full user refresh is received.
        /// </summary>
        protected virtual void EditOnFullUserRefresh(UserEditContext user, TIn input, TOut output)
        {
        }

        /// <summary> Return true to trigger full user refresh. </summary>
        protected virtual bool Undo(UserEditContext user, TIn input)
        {
            return false;
        }

        protected virtual void HandleError(FaultDto faultDto)
        {
            base.OnError(faultDto);
        }
        

        public sealed override void Execute()
        {
            AppModel.UserEditCmdQueue.ExecuteOrEnqueue(this);
        }

        protected sealed override bool OnStarting()
        {
            using (var user = AppModel.EditUser())
            {
                Validate(user, Request.Value);
                PreEdit(user, Request.Value);

                // Light normalization is used while waiting for the server; a reply or an undo
                // switches back to Full.
                Normalizer.SetMode(user, NormalizationMode.Light, true);
            }

            // Always returns false after Validate and PreEdit have run.
            return false;
        }

        protected sealed override void OnOkFull(TOut output)
        {
            using (var user = AppModel.EditUser())
            {
                // On a full refresh the second argument is false, unlike the partial and undo
                // paths, which pass true.
                Normalizer.SetMode(user, NormalizationMode.Full, false);
                EditOnFullUserRefresh(user, Request.Value, output);
            }
        }

        protected sealed override void OnOkPartial(TOut output)
        {
            using (var user = AppModel.EditUser())
            {
                Normalizer.SetMode(user, NormalizationMode.Full, true);
                Edit(user, Request.Value, output);
            }
        }

        protected sealed override void OnError(FaultDto faultDto)
        {
            // A fault without an exception counts as a server-side rejection, which is the only
            // case where the local edit is undone. On transport failures the edit is kept in
            // place.
            if (IsServerError(faultDto))
            {
                AppModel.UserEditCmdQueue.TryUndoExecutingCommand();
            }

            // Every queued command is cancelled after any error, because it may rest on state this
            // command produced.
            AppModel.UserEditCmdQueue.CancelPendingCommands();

            HandleError(faultDto);
        }

        protected override void OnFinished()
        {
            // Moves the queue on whatever the result, once this command has finished.
            AppModel.UserEditCmdQueue.TryExecuteNextCommand();
        }


        protected virtual void ExecuteImpl()
        {
            base.Execute();
        }

        static bool IsServerError(FaultDto faultDto)
        {
            return faultDto.Exception == null;
        }
    }
}
