/*
 * Tells clients that the composer for an experiment's cell group changed and whether it is
 * complete, sent as a MessagePack map keyed by property names.
 */
using MessagePack;

namespace SollaRix.Server.Contract.Notification.SignalR.Composer;

[MessagePackObject(keyAsPropertyName: true)]
public record UpdateExperimentComposerMessage : IConcurrentSignalRMessage
{
    public Guid ExperimentId { get; init; }
    public Guid CellGroupId { get; init; }
    public Guid ComposerId { get; init; }
    public bool IsComplete { get; init; }
}
