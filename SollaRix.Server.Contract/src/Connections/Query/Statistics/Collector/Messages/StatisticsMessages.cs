using SollaRix.Server.Contract.Notification.SignalR;

namespace SollaRix.Server.Contract.Connections.Query.Statistics.Collector.Messages;

/// <summary>
/// Base of the messages the statistics collector takes in; each concerns one channel of one
/// device.
/// </summary>
public abstract record StatisticsMessageBase : IStatisticsMessage
{
    public Guid DeviceId { get; init; }

    public Guid ChannelId { get; init; }

    public Guid MessageId { get; init; } = Guid.NewGuid();
}

/// <summary>
/// A channel started processing: the collector starts tracking it (and its device).
/// </summary>
public record StartProcessingMessage : StatisticsMessageBase;

/// <summary>
/// A channel stopped processing: the collector stops tracking it, and its device once it has no
/// channel left.
/// </summary>
public record StopProcessingMessage : StatisticsMessageBase;

/// <summary>
/// How fast a channel's controller creates items, how fast they reach the server, and how many
/// wait in the queue.
/// </summary>
public record RateQueueMessage : StatisticsMessageBase
{
    public int RateOfItemsCreatedByControllerPerSecond { get; init; }

    public int RateOfItemsTransferredToServerPerSecond { get; init; }

    public ulong Queue { get; init; }
}

/// <summary>
/// Bytes a channel's connection sent and received.
/// </summary>
public record SendReceivedTransferredMessage : StatisticsMessageBase
{
    public int BytesSend { get; init; }

    public int BytesReceived { get; init; }
}

/// <summary>
/// The voltages and currents a channel's multimeter measured between its electrodes.
/// </summary>
public record MultimeterMessage : StatisticsMessageBase
{
    public decimal V12 { get; init; }

    public decimal V1R { get; init; }

    public decimal V2R { get; init; }

    public decimal I12 { get; init; }

    public decimal I1R { get; init; }

    public decimal I2R { get; init; }
}

/// <summary>
/// A device's queue totals over its channels, sent to the web clients every second while they
/// change.
/// </summary>
public record DeviceQueueStateMessage : IConcurrentSignalRMessage
{
    public Guid DeviceId { get; init; }

    public ulong ItemsInQueue { get; init; }

    public long ItemsProcessedController { get; init; }

    public long ItemsProcessedServer { get; init; }

    public int BytesSended { get; init; }

    public int BytesReceived { get; init; }
}

/// <summary>
/// Identifies one channel of one device; compared by value, so it can key dictionaries.
/// </summary>
public record ChannelKey
{
    public ChannelKey()
    {
    }

    public ChannelKey(Guid deviceId, Guid channelId)
    {
        DeviceId = deviceId;
        ChannelId = channelId;
    }

    public Guid DeviceId { get; init; }

    public Guid ChannelId { get; init; }
}

/// <summary>
/// What the factory needs to create a device's statistics.
/// </summary>
public record DeviceStatisticsConfig
{
    public Guid DeviceId { get; init; }
}

/// <summary>
/// What the factory needs to create a channel's statistics.
/// </summary>
public record ChannelStatisticsConfig(ChannelKey Key);
