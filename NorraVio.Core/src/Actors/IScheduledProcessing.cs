/*
 * Contract that pairs a channel of actor messages with an async method that processes one message.
 */
using System.Threading.Channels;

namespace NorraVio.Core.Actors;

public interface IScheduledProcessing
{
    Channel<ActorMessage> Channel { get; }

    Task ProcessFromQueueAsync(ActorMessage message);
}
