/*
 * JSON body for a ticket status change, serialized as ticket_id and status, with both starting as
 * empty strings.
 */
namespace ValleRen.Services.Services.FlowControl.PostBody
{
    using System.Text.Json.Serialization;

    public class PostBodyChangeTicketStatus
    {
        [JsonPropertyName("ticket_id")]
        public string TicketId { get; set; } = string.Empty;

        [JsonPropertyName("status")]
        public string Status { get; set; } = string.Empty;


    }
}
