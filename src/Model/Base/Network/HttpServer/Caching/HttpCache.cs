namespace Assets.Model.Base.Network.HttpServer.Caching
{
    /// <summary>
    /// Where downloaded files are kept for the session; the app sets it at start.
    /// </summary>
    public static class HttpCache
    {
        public static string TempFolderPath { get; set; }
    }
}
