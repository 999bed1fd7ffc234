/*
 * Operations every HTTP-backed command supports; IGameCmd inherits them through its base list.
 */
namespace Assets.Model.Base.Network.HttpServer {
    public interface IHttpCmd {
        void Execute();
        void Abort();
        void RestartHttp();
    }
}
