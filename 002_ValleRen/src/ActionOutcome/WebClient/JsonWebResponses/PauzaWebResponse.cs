/*
 * JSON reply shape holding a displays string list plus the inherited status, error and body fields
 * of WebRequestResponse.
 */
using System.Collections.Generic;
using ValleRen.ActionOutcome.WebClient.WebResponses;
using System.Text.Json.Serialization;

namespace ValleRen.ActionOutcome.WebClient.JsonWebResponses
{
    public class PauzaWebResponse : WebRequestResponse
    {
        [JsonPropertyName("displays")]
        public List<string> Displays { get; set; }
    }
}
