/*
 * Notification record reporting transfer progress of one series, located by experiment cell, graph
 * and measurement.
 */
namespace SollaRix.Server.Contract.Notification.SignalR.Graph;

public record SeriesTransferProgressMessage : IConcurrentSignalRMessage
{
    public Guid ExperimentCellId { get; init; }

    public Guid GraphId { get; init; }

    public Guid SeriesId { get; init; }

    public Guid MeasurementId { get; init; }

    /// <summary>
    /// Not range-checked here, so any double value is accepted.
    /// </summary>
    public double Percentage { get; init; }
}
