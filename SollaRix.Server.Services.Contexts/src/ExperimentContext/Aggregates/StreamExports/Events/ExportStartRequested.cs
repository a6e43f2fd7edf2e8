using SollaRix.Server.Contract.Infrastructure;

namespace SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.StreamExports.Events;

/// <summary>
/// The export begins at this version of the Measurement Aggregate.
/// </summary>
public class ExportStartRequested : EventBase
{
    /// <summary>
    ///     The version number of the Measurement Aggregate the export must start
    /// </summary>
    public long StartMeasurementVersionNumber { get; set; }
}
