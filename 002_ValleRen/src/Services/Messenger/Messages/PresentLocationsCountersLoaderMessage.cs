/*
 * Payload-free bus message whose only content is its PresentLocationsCountersLoader type tag.
 */
using ValleRen.ActionOutcome.Messenger.Messages;

namespace ValleRen.Services.Messenger.Messages
{
    public class PresentLocationsCountersLoaderMessage : BaseActionMessage
    {
        public PresentLocationsCountersLoaderMessage() : base(BusMessageType.PresentLocationsCountersLoader) { }
    }
}
