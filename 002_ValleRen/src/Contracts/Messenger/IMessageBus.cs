/*
 * Registered channels receive each broadcast; registering one channel twice still delivers once.
 */
using ValleRen.Services.Messenger.Messages;

namespace ValleRen.Contracts.Messenger
{
    public interface IMessageBus
    {
        void RegisterChannel(Action<BaseActionMessage> channel);
        void BroadcastMessage(BaseActionMessage message);
    }
}
