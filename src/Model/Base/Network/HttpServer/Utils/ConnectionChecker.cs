/*
 * Treats either carrier data or a local network as connected, and only NotReachable as offline.
 */
using UnityEngine;

namespace Assets.Model.Base.Network.HttpServer.Utils
{
    public static class ConnectionChecker
    {
        public static bool HasConnection()
        {
            return Application.internetReachability != NetworkReachability.NotReachable;
        }
    }
}
