/*
 * Base for bus messages; only this class and its subclasses can change the type tag.
 */
using ValleRen.ActionOutcome.Messenger.Messages;

namespace ValleRen.Services.Messenger.Messages
{
    public class BaseActionMessage
    {
        protected BaseActionMessage(BusMessageType messageType)
        {
            MessageType = messageType;
        }

        public BusMessageType MessageType { get; protected set; }
    }
}
