/*
 * JSON shape of a location; Id is nullable, so a missing or null id deserializes to null rather
 * than 0.
 */
using System.Text.Json.Serialization;

namespace ValleRen.ActionOutcome.WebClient.JsonWebResponses
{
    public class Location
    {
        [JsonPropertyName("id")]
        public int? Id { get; set; }

        [JsonPropertyName("location_code")]
        public string LocationCode { get; set; }

        [JsonPropertyName("location_county")]
        public string LocationCounty { get; set; }
    }
}
