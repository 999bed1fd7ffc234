using System.Collections.Generic;

namespace Facebook.Unity
{
    /// <summary>
    /// Base of every result type. Cancelled is a separate flag, so check it along with Error rather
    /// than relying on Error alone.
    /// </summary>
    public interface IResult
    {
        /// <summary>
        /// Null if result was successful, otherwise will equal the error message.
        /// </summary>
        string Error { get; }

        /// <summary>
        /// A dictionary with all the key-value pairs present in the native SDK results.
        /// For Web, this is the raw query params of the response (as a dictionary for convenience).
        /// </summary>
        IDictionary<string, object> ResultDictionary { get; }

        /// <summary>
        /// The raw result that native returned.
        /// </summary>
        string RawResult { get; }

        /// <summary>
        /// If the user canceled the operation, this flag will be set.
        /// </summary>
        bool Cancelled { get; }
    }
}
