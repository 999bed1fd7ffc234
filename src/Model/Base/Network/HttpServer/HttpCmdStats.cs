/*
 * Process-wide request and response counters, held in public static long fields that all callers
 * share.
 */
namespace Assets.Model.Base.Network.HttpServer {
    public static class HttpCmdStats {
        public static long RequestTotal;
        public static long RequestFailed;
        public static long ResponseLength;
    }
}
