using SollaRix.Server.Contract.Infrastructure;

namespace SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.StreamExports.Events;

/// <summary>
/// Requests a stop; IsComplete separates completion from an early stop.
/// </summary>
public class ExportStopRequested : EventBase
{
    public string StopMessage { get; set; }

    /// <summary>
    ///     If true, the Export is being stopped because it is complete
    /// </summary>
    public bool IsComplete { get; set; }
}
