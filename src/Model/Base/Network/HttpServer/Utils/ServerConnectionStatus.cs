/*
 * Counts consecutive HTTP failures. Each error increments the counter atomically, any success
 * resets it to zero, and three errors in a row make a relogin required.
 */
using System.Threading;

namespace Assets.Model.Base.Network.HttpServer.Utils
{
    public class ServerConnectionStatus
    {
        public const int MaxErrorsInRow = 3;

        private int _errorsInRow;

        public int ErrorsInRaw
        {
            get { return _errorsInRow; }
        }

        public bool IsReloginRequired()
        {
            return _errorsInRow >= MaxErrorsInRow;
        }

        public void OnHttpOk()
        {
            Interlocked.Exchange(ref _errorsInRow, 0);
        }

        public void OnHttpError()
        {
            Interlocked.Increment(ref _errorsInRow);
        }
    }
}
