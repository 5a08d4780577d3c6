/*
 * Bus message tagged LocationCounterSelected that carries a chosen Location and Counter, both null
 * until the sender sets them.
 */
using ValleRen.ActionOutcome.WebClient.JsonWebResponses;
using ValleRen.Services.Messenger.Messages;

namespace ValleRen.ActionOutcome.Messenger.Messages
{
    public class LocationCounterSelectedMessage : BaseActionMessage
    {
        public LocationCounterSelectedMessage() : base(BusMessageType.LocationCounterSelected) { }
        
        public Location Location { get; set; }
        public Counter Ghiseu { get; set; }
    }
}
