/*
 * Notification record carrying a script's starting state and text for one measurement, composer
 * and experiment cell.
 */
namespace SollaRix.Server.Contract.Notification.SignalR.Graph;

public record ScriptStartingStateMessage : IConcurrentSignalRMessage
{
    public Guid MeasurementId { get; init; }

    public Guid ComposerId { get; init; }

    public Guid ExperimentCellId { get; init; }

    public ScriptStartingEnum StartingState { get; init; }

    public string Text { get; init; } = null!;
}
