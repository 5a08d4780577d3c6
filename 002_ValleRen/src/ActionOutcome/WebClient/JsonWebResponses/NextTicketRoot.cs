/*
 * JSON shape of a next-ticket reply, read through System.Text.Json attribute names. It extends
 * WebRequestResponse and keeps its Error and ResponseBody, but redeclares StatusCode as a nullable
 * int bound to the statusCode key.
 */
using System.Collections.Generic;
using ValleRen.ActionOutcome.WebClient.WebResponses;
using System.Text.Json.Serialization;

namespace ValleRen.ActionOutcome.WebClient.JsonWebResponses
{
    public class NextTicketRoot : WebRequestResponse
    {
        [JsonPropertyName("statusCode")]
        public new int? StatusCode { get; set; }

        [JsonPropertyName("responseMessage")]
        public string ResponseMessage { get; set; }

        [JsonPropertyName("id")]
        public int? Id { get; set; }

        [JsonPropertyName("ticket_no")]
        public string TicketNo { get; set; }

        [JsonPropertyName("location_id")]
        public int? LocationId { get; set; }

        [JsonPropertyName("location_code")]
        public string LocationCode { get; set; }

        [JsonPropertyName("operation_id")]
        public int? OperationId { get; set; }

        [JsonPropertyName("operation_lang")]
        public OperationLang OperationLang { get; set; }

        [JsonPropertyName("operation_count")]
        public int? OperationCount { get; set; }

        [JsonPropertyName("counter_id")]
        public int? CounterId { get; set; }

        [JsonPropertyName("counter_number")]
        public string CounterNumber { get; set; }

        [JsonPropertyName("status")]
        public string Status { get; set; }

        /// <summary>
        /// This key is PascalCase, unlike its neighbours, and its value is read as a string, not a
        /// bool.
        /// </summary>
        [JsonPropertyName("IsReserved")]
        public string IsReserved { get; set; }

        [JsonPropertyName("cui")]
        public string Cui { get; set; }

        /// <summary>
        /// Typed as object, so System.Text.Json stores any non-null value here as a JsonElement.
        /// </summary>
        [JsonPropertyName("cnp")]
        public object Cnp { get; set; }

        /// <summary>
        /// The value is kept as a string, so any use as a number of seconds requires parsing.
        /// </summary>
        [JsonPropertyName("waiting_time_to_not_presented_seconds")]
        public string TimeToWaitForNextClient { get; set; }

        [JsonPropertyName("booking_date")]
        public string BookingDate { get; set; }

        [JsonPropertyName("booking_time")]
        public object BookingTime { get; set; }

        [JsonPropertyName("displays")]
        public List<string> Displays { get; set; }
    }
}
