/*
 * Wraps the locations array of a JSON reply and keeps the inherited status, error and body fields.
 */
using System.Collections.Generic;
using ValleRen.ActionOutcome.WebClient.WebResponses;
using System.Text.Json.Serialization;

namespace ValleRen.ActionOutcome.WebClient.JsonWebResponses
{
    public class LocationsWebResponse : WebRequestResponse
    {
        [JsonPropertyName("locations")]
        public List<Location> Locations { get; set; }
    }
}
