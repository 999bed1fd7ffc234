using System;
using Json.Converters;
using Newtonsoft.Json;

namespace Json
{
    /// <summary>
    /// Writes objects to JSON text and reads them back through their keyed members (see
    /// JsonAttribute). Enums are written as numbers, dates as ISO 8601 text, dictionary keys as
    /// text.
    /// </summary>
    public static class JsonMain
    {
        private static readonly JsonSerializerSettings Settings = new JsonSerializerSettings
        {
            ContractResolver = new KeyedContractResolver(),
            ConstructorHandling = ConstructorHandling.AllowNonPublicDefaultConstructor,
        };

        /// <summary>
        /// catchErrors (true unless given): an object that cannot be written gives null instead
        /// of an exception. Callers that handle or log the failure themselves (request building,
        /// cache files) pass false and get the exception.
        /// </summary>
        public static string ToJsonStr(this object obj, bool catchErrors = true)
        {
            try
            {
                return JsonConvert.SerializeObject(obj, Settings);
            }
            catch (Exception) when (catchErrors)
            {
                return null;
            }
        }

        /// <summary>
        /// catchErrors (true unless given): a text that is null, empty, not JSON or not of the
        /// shape of T gives default(T) instead of an exception (callers test for null or the
        /// default value, as with settings and notifications). Callers that handle the failure
        /// themselves (responses of outside servers, Facebook, ban messages) pass false and get
        /// the exception.
        /// </summary>
        public static T FromJsonStr<T>(this string text, bool catchErrors = true)
        {
            try
            {
                return JsonConvert.DeserializeObject<T>(text, Settings);
            }
            catch (Exception) when (catchErrors)
            {
                return default(T);
            }
        }
    }
}
