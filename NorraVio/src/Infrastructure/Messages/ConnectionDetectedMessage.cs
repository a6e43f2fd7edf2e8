/*
 * Immutable-in-spirit record carrying the details of a newly detected connection as a pipeline
 * message. Callers must supply every value through the constructor. The "unknown" initializers run
 * before the constructor body, so the passed arguments always replace them, including a null
 * argument. EventId and Created are filled per instance at construction, and a `with` copy keeps
 * the original's values rather than generating new ones.
 */
using System;
using NorraVio.Infrastructure.Pipeline;

namespace NorraVio.Infrastructure.Messages;

public sealed record ConnectionDetectedMessage : IPipelineMessage
{
    public ConnectionDetectedMessage(Guid connectionId, string name, string serialNumber, string channelType, string state, string testerTyp, string path)
    {
        ConnectionId = connectionId;
        Name = name;
        SerialNumber = serialNumber;
        ChannelType = channelType;
        State = state;
        TesterTyp = testerTyp;
        Path = path;
    }

    public Guid ConnectionId { get; set; }
    public string Name { get; set; } = "unknown";
    public string SerialNumber { get; set; } = "unknown";
    public string ChannelType { get; set; } = "unknown";
    public string State { get; set; } = "unknown";
    public string TesterTyp { get; set; } = "unknown";
    public string Path { get; set; } = "unknown";

    /// <summary>
    /// A new Guid is generated for each constructed instance.
    /// </summary>
    public Guid EventId { get; set; } = Guid.NewGuid();

    /// <summary>
    /// Taken from local time, with its offset, when the instance is created.
    /// </summary>
    public DateTimeOffset Created { get; set; } = DateTimeOffset.Now;
}
