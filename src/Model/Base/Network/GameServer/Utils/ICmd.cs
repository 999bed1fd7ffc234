namespace Assets.Model.Base.Network.GameServer.Utils {
    /// <summary>
    /// An entity representing command.
    /// </summary>
    public interface ICmd {
        /// <summary>
        /// Tag is the only member every command must have.
        /// </summary>
        string Tag { get; }
    }
}
