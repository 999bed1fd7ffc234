namespace Assets.Model.Base.Network.GameServer.Utils {
    /// <summary>
    /// Represents lifetime states of a command.
    /// </summary>
    public enum CmdState {
        /// <summary>
        /// Is in initial state and to be processed.
        /// </summary>
        Inactive,
        /// <summary>
        /// Is being processed (running async routine) or other command previously dispatched a new command as a result of its execution activity.
        /// </summary>
        Active,
        /// <summary>
        /// Is currently finishing, i.e. disposing used resources.
        /// </summary>
        Finishing
    }
}
