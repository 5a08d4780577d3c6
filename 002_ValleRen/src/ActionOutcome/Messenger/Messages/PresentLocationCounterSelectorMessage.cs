/*
 * Bus message tagged PresentLocationCounterSelector that carries lists of locations and counters;
 * both lists start null until the sender assigns them.
 */
using System.Collections.Generic;
using ValleRen.ActionOutcome.WebClient.JsonWebResponses;
using ValleRen.Services.Messenger.Messages;

namespace ValleRen.ActionOutcome.Messenger.Messages
{
    public class PresentLocationCounterSelectorMessage : BaseActionMessage
    {
        public PresentLocationCounterSelectorMessage() : base(BusMessageType.PresentLocationCounterSelector) { }
        public List<Location> Locations { get; set; }
        public List<Counter> Counters { get; set; }
    }
}
