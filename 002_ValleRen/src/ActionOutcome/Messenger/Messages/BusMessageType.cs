/*
 * Tags each bus message kind; each message class shown fixes one value through its base
 * constructor.
 */
namespace ValleRen.ActionOutcome.Messenger.Messages
{
    public enum BusMessageType
    {
        PresentLocationsCountersLoader,
        LocationsCountersDownloaded,

        PresentLocationCounterSelector,
        LocationCounterSelected,

        PresentTicketProcessor,
    }
}
