/*
 * Logger for one name that turns messages into breadcrumbs on AppModel.Advertising and, for
 * errors, into Crashlytics custom exceptions. Each public method first checks the level's combined
 * switch, which needs both the LogManager global flag and this logger's IsEnabled, and formats
 * only after that check passes. Info, Warn and Error build a header and text through WrapMessage,
 * and Warn and Error also add the calling stack. Error then records either the given exception or
 * one built from the message's first line, right away or handed to the main thread.
 */
using System;
using System.Diagnostics;
using System.Text;
using System.Threading;
using Fabric.Crashlytics;
using UnityEngine;
using Object = UnityEngine.Object;

namespace Assets.Model.Base.Common.Logging
{
    public class UnityLogger : ILog
    {
        /// <summary>
        /// Name appears in brackets in each message header and is the key LogManager caches this
        /// logger under.
        /// </summary>
        public readonly string Name;

        public UnityLogger(string name)
        {
            Name = name;
            // New loggers start enabled, but nothing is logged until LogManager's global switch
            // for a level is also on.
            IsEnabled = true;
        }

        public bool IsEnabled { get; set; }
        /// <summary>
        /// With LogManager.IsWarnEnabled true and IsEnabled false, for example, IsWarnEnabled here
        /// is false and Warn returns without output.
        /// </summary>
        public bool IsDebugEnabled { get { return LogManager.IsDebugEnabled && IsEnabled; } }
        public bool IsInfoEnabled { get { return LogManager.IsInfoEnabled && IsEnabled; } }
        public bool IsWarnEnabled { get { return LogManager.IsWarnEnabled && IsEnabled; } }
        public bool IsErrorEnabled { get { return LogManager.IsErrorEnabled && IsEnabled; } }
        
        public void Debug(object message)
        {
            if (IsDebugEnabled)
            {
                DebugImpl(message);
            }
        }

        public void Debug(object message, Exception exception, Object context = null)
        {
            if (IsDebugEnabled)
            {
                DebugImpl(message, exception, context);
            }
        }

        public void DebugFormat(string format, params object[] args)
        {
            if (IsDebugEnabled)
            {
                DebugImpl(string.Format(format, args));
            }
        }

        public void DebugFormat(string format, object arg0)
        {
            if (IsDebugEnabled)
            {
                DebugImpl(string.Format(format, arg0));
            }
        }

        public void DebugFormat(string format, object arg0, object arg1)
        {
            if (IsDebugEnabled)
            {
                DebugImpl(string.Format(format, arg0, arg1));
            }
        }

        public void DebugFormat(string format, object arg0, object arg1, object arg2)
        {
            if (IsDebugEnabled)
            {
                DebugImpl(string.Format(format, arg0, arg1, arg2));
            }
        }

        public void DebugFormat(IFormatProvider provider, string format, params object[] args)
        {
            if (IsDebugEnabled)
            {
                DebugImpl(string.Format(provider, format, args));
            }
        }

        private void DebugImpl(object message)
        {
        }

        private void DebugImpl(object message, Exception exception, Object context)
        {
        }

        public void Info(object message)
        {
            if (IsInfoEnabled)
            {
                InfoImpl(message);
            }
        }

        public void Info(object message, Exception exception, Object context = null)
        {
            if (IsInfoEnabled)
            {
                InfoImpl(message, exception, context);
            }
        }

        /// <summary>
        /// The format overloads call string.Format only after the level check, so a disabled level
        /// pays no formatting cost. A bad format string still throws when the level is on.
        /// </summary>
        public void InfoFormat(string format, params object[] args)
        {
            if (IsInfoEnabled)
            {
                InfoImpl(string.Format(format, args));
            }
        }

        public void InfoFormat(string format, object arg0)
        {
            if (IsInfoEnabled)
            {
                InfoImpl(string.Format(format, arg0));
            }
        }

        public void InfoFormat(string format, object arg0, object arg1)
        {
            if (IsInfoEnabled)
            {
                InfoImpl(string.Format(format, arg0, arg1));
            }
        }

        public void InfoFormat(string format, object arg0, object arg1, object arg2)
        {
            if (IsInfoEnabled)
            {
                InfoImpl(string.Format(format, arg0, arg1, arg2));
            }
        }

        public void InfoFormat(IFormatProvider provider, string format, params object[] args)
        {
            if (IsInfoEnabled)
            {
                InfoImpl(string.Format(provider, format, args));
            }
        }

        private void InfoImpl(object message)
        {
            // Info passes callstack false, so its breadcrumb holds only the header, the message
            // and any exception text.
            string breadcrumb = WrapMessage(message, null, false);
			
            AppModel.Advertising.LeaveBreadcrumb(breadcrumb);
        }

        private void InfoImpl(object message, Exception exception, Object context)
        {
            string breadcrumb = WrapMessage(message, exception, false);

            AppModel.Advertising.LeaveBreadcrumb(breadcrumb);
        }

        public void Warn(object message)
        {
            if (IsWarnEnabled)
            {
                WarnImpl(message);
            }
        }

        public void Warn(object message, Exception exception, Object context = null)
        {
            if (IsWarnEnabled)
            {
                WarnImpl(message, exception, context);
            }
        }

        public void WarnFormat(string format, params object[] args)
        {
            if (IsWarnEnabled)
            {
                WarnImpl(string.Format(format, args));
            }
        }

        public void WarnFormat(string format, object arg0)
        {
            if (IsWarnEnabled)
            {
                WarnImpl(string.Format(format, arg0));
            }
        }

        public void WarnFormat(string format, object arg0, object arg1)
        {
            if (IsWarnEnabled)
            {
                WarnImpl(string.Format(format, arg0, arg1));
            }
        }

        public void WarnFormat(string format, object arg0, object arg1, object arg2)
        {
            if (IsWarnEnabled)
            {
                WarnImpl(string.Format(format, arg0, arg1, arg2));
            }
        }

        public void WarnFormat(IFormatProvider provider, string format, params object[] args)
        {
            if (IsWarnEnabled)
            {
                WarnImpl(string.Format(provider, format, args));
            }
        }

        private void WarnImpl(object message)
        {
            // Warnings pass callstack true, so the breadcrumb also carries the trace of the code
            // that logged.
            string breadcrumb = WrapMessage(message, null, true);
			
            AppModel.Advertising.LeaveBreadcrumb(breadcrumb);
        }

        private void WarnImpl(object message, Exception exception, Object context)
        {
            string breadcrumb = WrapMessage(message, exception, true);

            AppModel.Advertising.LeaveBreadcrumb(breadcrumb);
        }
        
        public void Error(object message)
        {
            if (IsErrorEnabled)
            {
                ErrorImpl(message);
            }
        }

        /// <summary>
        /// A call with only a message binds to the single-argument Error overload; this one is
        /// reached when more arguments are given.
        /// </summary>
        public void Error(object message, Exception exception = null, Object gameObject = null)
        {
            if (IsErrorEnabled)
            {
                ErrorImpl(message, exception, gameObject);
            }
        }

        public void ErrorFormat(string format, params object[] args)
        {
            if (IsErrorEnabled)
            {
                ErrorImpl(string.Format(format, args));
            }
        }

        public void ErrorFormat(string format, object arg0)
        {
            if (IsErrorEnabled)
            {
                ErrorImpl(string.Format(format, arg0));
            }
        }

        public void ErrorFormat(string format, object arg0, object arg1)
        {
            if (IsErrorEnabled)
            {
                ErrorImpl(string.Format(format, arg0, arg1));
            }
        }

        public void ErrorFormat(string format, object arg0, object arg1, object arg2)
        {
            if (IsErrorEnabled)
            {
                ErrorImpl(string.Format(format, arg0, arg1, arg2));
            }
        }

        public void ErrorFormat(IFormatProvider provider, string format, params object[] args)
        {
            if (IsErrorEnabled)
            {
                ErrorImpl(string.Format(provider, format, args));
            }
        }

        /// <summary>
        /// Errors go to the breadcrumb first and then to Crashlytics.
        /// </summary>
        private void ErrorImpl(object message)
        {
            string breadcrumb = WrapMessage(message, null, true);
			
            AppModel.Advertising.LeaveBreadcrumb(breadcrumb);
            // With no exception available, the message itself becomes the recorded exception, cut
            // to its first line by MessageException.Make.
            LogToCrashlytics(MessageException.Make(message));
        }

        private void ErrorImpl(object message, Exception exception, Object context)
        {
            string breadcrumb = WrapMessage(message, exception, true);

            AppModel.Advertising.LeaveBreadcrumb(breadcrumb);
            // A given exception is recorded as it is, and the message then appears only in the
            // breadcrumb.
            LogToCrashlytics(exception ?? MessageException.Make(message));
        }

        static void LogToCrashlytics(Exception exception)
        {
            // When MainThread.IsCurrentUnsafe is true the exception is recorded right away;
            // otherwise the recording is handed to DispatchOrEnqueue under the tag "Crashlytics".
            if (AppModel.MainThread.IsCurrentUnsafe)
            {
                Crashlytics.RecordCustomException(exception);
            }
            else
            {
                AppModel.MainThread.DispatchOrEnqueue("Crashlytics", () =>
                {
                    Crashlytics.RecordCustomException(exception);
                });
            }
        }

        /// <summary>
        /// Builds a header line, then the message, then optionally the exception and the stack
        /// trace. An example header is "14:03:07.125 (1, f.532) - [UserEventQueue]", where 1 is the
        /// managed thread id and f.532 the frame count.
        /// </summary>
        string WrapMessage(object message, Exception ex, bool callstack)
        {
            var sb = new StringBuilder();

            bool isMainThread = AppModel.MainThread.IsCurrentSafe;
            var threadId = Thread.CurrentThread.ManagedThreadId;

            sb.Append(DateTime.Now.ToString("HH:mm:ss.fff"))
                .Append(" (").Append(threadId);
            // The frame number is added only when isMainThread is true, so lines from other
            // threads show just the thread id.
            if (isMainThread)
            {
                sb.Append(", f.").Append(Time.frameCount);
            }
            sb.Append(") - [").Append(Name).AppendLine("]");

            // A null message becomes an empty line rather than throwing.
            sb.AppendLine(message == null ? string.Empty : message.ToString());

            if (ex != null)
            {
                sb.AppendLine().AppendLine(ex.ToString());
            }
            if (callstack)
            {
                // Skipping three frames drops WrapMessage, the private Impl method and the public
                // logging method, so the trace starts at the code that called the logger; true
                // adds file and line info where available.
                sb.AppendLine().AppendLine("Logged").AppendLine(new StackTrace(3, true).ToString());
            }
            return sb.ToString();
        }

        /// <summary>
        /// Exception type used only to carry a message into Crashlytics when no real exception was
        /// logged.
        /// </summary>
        private class MessageException : Exception
        {
            private MessageException(string message) : base(message)
            {
            }

            /// <summary>
            /// Both line-break characters are searched, so Windows and Unix line endings each cut
            /// at the first break.
            /// </summary>
            private static readonly char[] NewLine = new[] {'\r', '\n'};

            public static MessageException Make(object message)
            {
                var messageString = message == null ? string.Empty : message.ToString();
                // Text is cut at the first carriage return or line feed, so "Load
                // failed\r\ndetails" becomes "Load failed"; a null message becomes an empty
                // string.
                var newLineIndex = messageString.IndexOfAny(NewLine);
                if (newLineIndex >= 0)
                {
                    messageString = messageString.Substring(0, newLineIndex);
                }
                return new MessageException(messageString);
            }
        }
    }
}
