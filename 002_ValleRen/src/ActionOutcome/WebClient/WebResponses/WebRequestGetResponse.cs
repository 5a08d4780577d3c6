/*
 * Marks a GET result: the parameterless constructor reports OK with empty error and body, and the
 * other passes its values to the base.
 */
using System.Net;

namespace ValleRen.ActionOutcome.WebClient.WebResponses
{
    public class WebRequestGetResponse : WebRequestResponse
    {
        public WebRequestGetResponse() : base(HttpStatusCode.OK, string.Empty, string.Empty) { }
        public WebRequestGetResponse(HttpStatusCode statusCode, string error, string responseBody) : base(statusCode, error, responseBody) { }
    }
}
