/*
 * Bus message tagged LocationsCountersDownloaded carrying location and counter lists; its payload
 * matches PresentLocationCounterSelectorMessage, so receivers tell them apart by MessageType.
 */
using System.Collections.Generic;
using ValleRen.ActionOutcome.Messenger.Messages;
using ValleRen.ActionOutcome.WebClient.JsonWebResponses;

namespace ValleRen.Services.Messenger.Messages
{
    public class LocationsCountersDownloadedMessage : BaseActionMessage
    {
        public LocationsCountersDownloadedMessage() : base(BusMessageType.LocationsCountersDownloaded) { }

        public List<Location> Locations { get; set; }
        public List<Counter> Counters { get; set; }
    }
}
