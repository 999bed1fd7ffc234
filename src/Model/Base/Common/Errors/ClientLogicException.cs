/*
 * Exception carrying an optional ErrorCode, with overloads that build the message with
 * string.Format from a format string and arguments.
 */
using System;
using System.Collections.Generic;

namespace Assets.Model.Base.Common.Errors
{
    public class ClientLogicException : Exception
    {
        /// <summary>
        /// Left at the default ErrorCode value by every constructor that takes no code.
        /// </summary>
        public ErrorCode Code;
        /// <summary>
        /// No constructor sets this; it stays null unless a caller assigns it.
        /// </summary>
        public Dictionary<string, string> MessageKeyParams;

        public ClientLogicException(string message, Exception inner) : base(message, inner) { }
        public ClientLogicException(string message) : this(message, (Exception) null) { }
        /// <summary>
        /// A format whose placeholders reference more arguments than supplied makes string.Format
        /// throw FormatException before this exception is created.
        /// </summary>
        public ClientLogicException(string format, object arg0) : this(string.Format(format, arg0)) { }
        public ClientLogicException(string format, object arg0, object arg1) : this(string.Format(format, arg0, arg1)) { }
        public ClientLogicException(string format, params object[] args) : this(string.Format(format, args)) { }

        public ClientLogicException(ErrorCode code, string message, Exception inner) : base(message, inner) { Code = code; }
        public ClientLogicException(ErrorCode code, string message) : this(code, message, (Exception) null) { }
        public ClientLogicException(ErrorCode code, string format, object arg0) : this(code, string.Format(format, arg0)) { }
        public ClientLogicException(ErrorCode code, string format, object arg0, object arg1) : this(code, string.Format(format, arg0, arg1)) { }
        public ClientLogicException(ErrorCode code, string format, params object[] args) : this(code, string.Format(format, args)) { }
    }
}
