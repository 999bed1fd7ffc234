/*
 * Declares the logging surface: four severity levels, each with an enabled flag, a plain message
 * call, a call carrying an exception and an optional Unity object as context, and formatting
 * overloads taking one to three arguments, a params array or an explicit format provider.
 */
using System;
using Object = UnityEngine.Object;

namespace Assets.Model.Base.Common.Logging
{
    /// <summary>
    /// A named logger handed out by LogManager.GetLogger.
    /// </summary>
    public interface ILog
    {
        /// <summary>
        /// The four flags can be checked before a message is built, so the formatting work is
        /// skipped for a level that is off.
        /// </summary>
        bool IsDebugEnabled { get; }
        bool IsInfoEnabled { get; }
        bool IsWarnEnabled { get; }
        bool IsErrorEnabled { get; }

        void Debug(object message);
        /// <summary>
        /// The exception has no default here, so a call with only a message binds to Debug(object)
        /// above.
        /// </summary>
        void Debug(object message, Exception exception, Object context = null);
        void DebugFormat(string format, params object[] args);
        /// <summary>
        /// The fixed one-, two- and three-argument overloads let short calls avoid allocating a
        /// params array.
        /// </summary>
        void DebugFormat(string format, object arg0);
        void DebugFormat(string format, object arg0, object arg1);
        void DebugFormat(string format, object arg0, object arg1, object arg2);
        void DebugFormat(IFormatProvider provider, string format, params object[] args);

        void Info(object message);
        void Info(object message, Exception exception, Object context = null);
        void InfoFormat(string format, params object[] args);
        void InfoFormat(string format, object arg0);
        void InfoFormat(string format, object arg0, object arg1);
        void InfoFormat(string format, object arg0, object arg1, object arg2);
        void InfoFormat(IFormatProvider provider, string format, params object[] args);

        void Warn(object message);
        void Warn(object message, Exception exception, Object context = null);
        void WarnFormat(string format, params object[] args);
        void WarnFormat(string format, object arg0);
        void WarnFormat(string format, object arg0, object arg1);
        void WarnFormat(string format, object arg0, object arg1, object arg2);
        void WarnFormat(IFormatProvider provider, string format, params object[] args);

        void Error(object message);
        /// <summary>
        /// Even with the exception defaulted, Error(message) still binds to the single-argument
        /// overload above, because C# prefers the candidate that omits no optional arguments.
        /// </summary>
        void Error(object message, Exception exception = null, Object gameObject = null);
        void ErrorFormat(string format, params object[] args);
        void ErrorFormat(string format, object arg0);
        void ErrorFormat(string format, object arg0, object arg1);
        void ErrorFormat(string format, object arg0, object arg1, object arg2);
        void ErrorFormat(IFormatProvider provider, string format, params object[] args);
    }
}
