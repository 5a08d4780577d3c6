/*
 * JSON object holding one text per language key de, en, hu and ro; a key missing from the reply
 * leaves its property null.
 */
using System.Text.Json.Serialization;

namespace ValleRen.ActionOutcome.WebClient.JsonWebResponses
{
    public class OperationLang
    {
        [JsonPropertyName("de")]
        public string De { get; set; }

        [JsonPropertyName("en")]
        public string En { get; set; }

        [JsonPropertyName("hu")]
        public string Hu { get; set; }

        [JsonPropertyName("ro")]
        public string Ro { get; set; }
    }
}
