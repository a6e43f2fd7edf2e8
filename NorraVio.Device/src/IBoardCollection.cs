/*
 * Declares a disposable collection of worker boards that are created, started and removed by
 * channel tag, with simulated boards created the same way. Boards can be listed or looked up, and
 * the collection exposes one stream of messages.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using NorraVio.Core;
using NorraVio.Core.Extensions;
using NorraVio.Hardware;
using NorraVio.Hardware.HardwareCommunications;
using NorraVio.Worker;
using Microsoft.Extensions.Logging;

namespace NorraVio.Device;

public interface IBoardCollection: IAsyncDisposable
{
    IObservable<object> Messages { get; }

    IReadOnlyList<IWorkerBoard> GetConnections();
    IWorkerBoard GetWorkerBoard(Guid channelId);
    public Task CreateAndStartAsync(ChannelTag channelTag);
    Task RemoveAsync(ChannelTag channelTag);

    /// <summary>
    /// The return type is an array, so one device path can map to more than one channel tag.
    /// </summary>
    ChannelTag[] GetChannelTags(string devPath);
    Task CreatedSimulatedBoardAndStartAsync(ChannelTag channelTag);

    /// <summary>
    /// This second lookup takes a ChannelTag where the other one takes a channel id Guid.
    /// </summary>
    IWorkerBoard GetWorkerBoard(ChannelTag tag);
}
