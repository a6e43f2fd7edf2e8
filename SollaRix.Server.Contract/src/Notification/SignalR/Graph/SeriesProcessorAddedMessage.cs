/*
 * Notification record announcing a series processor added to a graph, with its series definition
 * and owning identifiers.
 */
namespace SollaRix.Server.Contract.Notification.SignalR.Graph;

public record SeriesProcessorAddedMessage : IConcurrentSignalRMessage
{
    public Guid ExperimentCellId { get; init; }

    public Guid GraphId { get; init; }

    public Guid MeasurementId { get; init; }

    public SeriesDefinition SeriesDefinition { get; init; } = null!;
}
