namespace Assets.ViewModel.Base.Popups {
    /// <summary>
    /// Defines all types of communication errors from client to servers.
    /// </summary>
    public enum ErrorType {
        /// <summary>
        /// This error occurs when there is a left-side error in system. (See ClientServerCommunicationErrors.Get(GameErrorCode)).
        /// </summary>
        Logic,
        /// <summary>
        /// This error occurs when there is a problem in data transfering. (See CommonErrors.Get(CommandErrorCode)).
        /// </summary>
        Connection,
        /// <summary>
        /// This error occurs when server is busy or unavailable. (See CommonErrors.Get(RequestErrorCode)).
        /// </summary>
        Server,
        /// <summary>
        /// Complementary to Server communication error type, when error handling requires special logic.
        /// </summary>
        Specific,
        /// <summary>
        /// This error occurs when something unexpected happens (incorrect mapping though).
        /// </summary>
        Unknown
    }
}
