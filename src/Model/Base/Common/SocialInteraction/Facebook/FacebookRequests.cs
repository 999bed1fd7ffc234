/*
 * JSON models for Graph app requests and for the result of the invite dialog, plus a filter that
 * selects requests by their data payload.
 */
using System.Collections.Generic;
using System.Linq;
using Json;

namespace Assets.Model.Base.Common.SocialInteraction.Facebook
{
    public class FacebookRequests
    {
        [JsonAttribute("data")]
        public List<FacebookRequest> Data;

        public List<FacebookRequest> GetByData(string data)
        {
            // A null argument selects the requests that carry no data. Otherwise the data must
            // match exactly and case-sensitively, so "a" does not match "A".
            return data == null ? 
                Data.Where(request => request.Data == null).ToList() : Data.Where(request => request.Data != null && request.Data.Equals(data)).ToList();
        }
    }

    public class FacebookRequest
    {
        [JsonAttribute("id")]
        public string Id;

        [JsonAttribute("created_time")]
        public string CreationTime;

        [JsonAttribute("data")]
        public string Data;
        
        [JsonAttribute("message")]
        public string Message;
        
        [JsonAttribute("to")]
        public FacebookNote To;
        
        [JsonAttribute("from")]
        public FacebookNote From;
        
        [JsonAttribute("application")]
        public FacebookApplication Application;
    }

    public class FacebookRequestResult
    {
        [JsonAttribute("request")]
        public string RequestId;

        [JsonAttribute("to")]
        public string[] Recipients;
    }
}
