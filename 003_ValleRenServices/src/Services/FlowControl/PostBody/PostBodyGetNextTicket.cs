/*
 * JSON body requesting the next ticket as location_id and counter_id; unset ids serialize as null.
 */
namespace ValleRen.Services.Services.FlowControl.PostBody
{
    using System.Text.Json.Serialization;

    public class PostBodyGetNextTicket
    {
        [JsonPropertyName("location_id")]
        public int? LocationId { get; set; }

        [JsonPropertyName("counter_id")]
        public int? CounterId { get; set; }
    }
}
