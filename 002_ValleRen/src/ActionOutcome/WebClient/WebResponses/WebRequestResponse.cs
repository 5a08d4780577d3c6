/*
 * Base result of a web request, holding HTTP status, error text and raw body.
 */
using System.Net;

namespace ValleRen.ActionOutcome.WebClient.WebResponses
{
    public class WebRequestResponse
    {
        /// <summary>
        /// StatusCode stays at its default of 0, and Error and ResponseBody stay null.
        /// </summary>
        public WebRequestResponse()
        {

        }

        /// <summary>
        /// A null error stays null here, unlike the protected constructor, which turns it into an
        /// empty string.
        /// </summary>
        public WebRequestResponse(string error)
        {
            Error = error;
        }

        protected WebRequestResponse(HttpStatusCode statusCode, string error, string responseBody)
        {
            StatusCode = statusCode;
            Error = error ?? string.Empty;
            ResponseBody = responseBody;
        }

        public HttpStatusCode StatusCode { get; set; }
        public string Error { get; set; }
        public string ResponseBody { get; set; }
    }
}
