/*
 * Bus message tagged PresentTicketProcessor that carries a Location and a Counter, both null until
 * set.
 */
using ValleRen.ActionOutcome.WebClient.JsonWebResponses;
using ValleRen.Services.Messenger.Messages;

namespace ValleRen.ActionOutcome.Messenger.Messages
{
    public class PresentTicketProcessorMessage : BaseActionMessage
    {
        public PresentTicketProcessorMessage() : base(BusMessageType.PresentTicketProcessor) { }

        public Location Location { get; set; }
        public Counter Counter { get; set; }
    }
}
