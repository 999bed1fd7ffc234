/*
 * Hands out one UnityLogger per name, cached in a dictionary guarded by Lock, and holds the global
 * per-level switches. A logger logs a level only when both the global switch here and its own
 * IsEnabled are true. The switches start false, so nothing passes until Enable is called.
 */
using System;
using System.Collections.Generic;

namespace Assets.Model.Base.Common.Logging
{
    public static class LogManager
    {
        static readonly object Lock = new object();
        static readonly Dictionary<string, UnityLogger> Loggers = new Dictionary<string, UnityLogger>();

        public static bool IsDebugEnabled { get; set; }
        public static bool IsInfoEnabled { get; set; }
        public static bool IsWarnEnabled { get; set; }
        public static bool IsErrorEnabled { get; set; }

        public static ILog GetLogger(Type type)
        {
            // Only the short type name is used, so types with the same name in different
            // namespaces share one logger.
            return GetLoggerImpl(type.Name);
        }

        public static ILog GetLogger(string name)
        {
            return GetLoggerImpl(name);
        }

        static UnityLogger GetLoggerImpl(string name)
        {
            lock (Lock)
            {
                UnityLogger instance;
                // Because lookup creates missing loggers, Enable(name, ...) can configure a logger
                // before any GetLogger call for that name.
                if (!Loggers.TryGetValue(name, out instance))
                {
                    instance = new UnityLogger(name);
                    Loggers.Add(name, instance);
                }
                return instance;
            }
        }

        public static void Enable(bool enable)
        {
            // Sets all four global level switches and leaves each logger's own IsEnabled as it is.
            IsDebugEnabled = IsInfoEnabled = IsWarnEnabled = IsErrorEnabled = enable;
        }

        public static void Enable()
        {
            Enable(true);
        }

        public static void Disable()
        {
            Enable(false);
        }

        public static void Enable(string name, bool enable)
        {
            GetLoggerImpl(name).IsEnabled = enable;
        }

        public static void Enable(string name)
        {
            Enable(name, true);
        }

        public static void Disable(string name)
        {
            Enable(name, false);
        }

        /// <summary>
        /// Each name's logger is created if absent and set to the given value.
        /// </summary>
        public static void Enable(bool enable, params string[] names)
        {
            foreach (var name in names)
            {
                Enable(name, enable);
            }
        }

        public static void Enable(params string[] names)
        {
            foreach (var name in names)
            {
                Enable(name, true);
            }
        }

        public static void Disable(params string[] names)
        {
            foreach (var name in names)
            {
                Disable(name);
            }
        }
    }
}
