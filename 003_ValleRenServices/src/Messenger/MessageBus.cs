/*
 * Fans each broadcast message out to every registered callback, in registration order, on the
 * caller's thread.
 */
using ValleRen.Contracts.Messenger;
using ValleRen.Services.Messenger.Messages;

namespace ValleRen.Services.Messenger
{
    public class MessageBus : IMessageBus
    {
        private readonly List<Action<BaseActionMessage>> clientChannels = [];

        public void RegisterChannel(Action<BaseActionMessage> channel)
        {
            // Delegate equality compares target and method, so registering the same handler twice
            // keeps one entry.
            if (clientChannels.FirstOrDefault(c => c.Equals(channel)) is null)
            {
                clientChannels.Add(channel);
            }
        }

        public void BroadcastMessage(BaseActionMessage message)
        {
            clientChannels.ForEach(c => c?.Invoke(message));
        }
    }
}
