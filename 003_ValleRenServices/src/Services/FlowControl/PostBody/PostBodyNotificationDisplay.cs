/*
 * JSON body with location_id, url and error_message fields; unlike the ticket bodies, the location
 * id here is a string, and every field starts empty.
 */
namespace ValleRen.Services.Services.FlowControl.PostBody
{
    using System.Text.Json.Serialization;

    public class PostBodyNotificationDisplay
    {
        [JsonPropertyName("location_id")]
        public string LocationId { get; set; } = string.Empty;

        [JsonPropertyName("url")]
        public string Url { get; set; } = string.Empty;

        [JsonPropertyName("error_message")]
        public string ErrorMessage { get; set; } = string.Empty;

    }
}
