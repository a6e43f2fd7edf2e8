/*
 * Sends the new experiment version number for one cell group's composer, which MessagePack
 * serializes as a map keyed by property names.
 */
using MessagePack;

namespace SollaRix.Server.Contract.Notification.SignalR.Composer;

[MessagePackObject(keyAsPropertyName: true)]
public record UpdateExperimentComposerExperimentVersionNumberMessage : IConcurrentSignalRMessage
{
    public Guid ExperimentId { get; init; }
    public Guid CellGroupId { get; init; }
    public long ExperimentVersionNumber { get; init; }
}
