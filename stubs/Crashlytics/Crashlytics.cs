// Stand-in for the Crashlytics SDK (Fabric.Crashlytics): keeps what it is given and logs it to
// the console; sends nothing.
using System;
using System.Collections.Generic;

namespace Fabric.Crashlytics
{
    public static class Crashlytics
    {
        private static readonly object Sync = new object();

        public static string UserName { get; private set; }
        public static string UserIdentifier { get; private set; }

        /// <summary>
        /// Breadcrumbs and recorded exceptions, oldest first.
        /// </summary>
        public static readonly List<string> Logs = new List<string>();
        public static readonly List<Exception> Exceptions = new List<Exception>();

        public static void SetUserName(string name)
        {
            UserName = name;
            Console.WriteLine("[Crashlytics] user name: {0}", name);
        }

        public static void SetUserIdentifier(string identifier)
        {
            UserIdentifier = identifier;
            Console.WriteLine("[Crashlytics] user identifier: {0}", identifier);
        }

        public static void Log(string message)
        {
            lock (Sync)
            {
                Logs.Add(message);
            }
            Console.WriteLine("[Crashlytics] {0}", message);
        }

        public static void RecordCustomException(Exception exception)
        {
            lock (Sync)
            {
                Exceptions.Add(exception);
            }
            Console.WriteLine("[Crashlytics] exception: {0}", exception);
        }

        /// <summary>
        /// Crashes on purpose, as the SDK's test crash does.
        /// </summary>
        public static void Crash()
        {
            Console.WriteLine("[Crashlytics] crash requested");
            throw new InvalidOperationException("Crashlytics test crash");
        }
    }
}
