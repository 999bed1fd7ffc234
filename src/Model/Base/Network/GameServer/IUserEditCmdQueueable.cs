namespace Assets.Model.Base.Network.GameServer {

    /// <summary>
    /// A queued user edit is executed, undone, cancelled and reset through these Impl methods.
    /// </summary>
    public interface IUserEditCmdQueueable {
        /// <summary>
        /// True means that this type of actions should block all other actions in the queue
        /// </summary>
        bool IsUiBlocker { get; }

        void ExecuteImpl();
        void UndoImpl();
        void CancelImpl();

        void ResetImpl();
    }
}
