namespace Assets.Model.Base.Network.HttpServer.Utils {
    /// <summary>
    /// Represents types of content encodings.
    /// </summary>
    public enum StreamEncodingType {
        /// <summary>
        /// NoEncoding is 0 and is the default.
        /// </summary>
        NoEncoding,
        GZip
    }
}
