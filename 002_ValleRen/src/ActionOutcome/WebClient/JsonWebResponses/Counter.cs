/*
 * JSON shape of a counter, mapped from snake_case keys by System.Text.Json.
 */
using System.Text.Json.Serialization;

namespace ValleRen.ActionOutcome.WebClient.JsonWebResponses
{
    public class Counter
    {
        [JsonPropertyName("counter_id")]
        public int? CounterId { get; set; }

        [JsonPropertyName("counter_number")]
        public string CounterNumber { get; set; }

        /// <summary>
        /// Held as a string, unlike Location.Id, which is int?, so comparing the two needs a
        /// conversion.
        /// </summary>
        [JsonPropertyName("location_id")]
        public string LocationId { get; set; }
    }
}
