using System;
using Assembly_CSharp.Tests.Session;
using Servers;

namespace Assembly_CSharp.Tests.Forms
{
    internal static class ServerCalls
    {
        /// <summary>
        /// The call of the method that the action, run on the main thread, had the program send
        /// (an earlier test's call of it does not count).
        /// </summary>
        public static Call SentBy(string method, Action action)
        {
            var before = SignedInSession.LastCall(method);
            SignedInSession.Run(action);
            SignedInSession.StepUntil(() => SignedInSession.LastCall(method) != before, method + " to be sent");
            return SignedInSession.LastCall(method);
        }
    }
}
