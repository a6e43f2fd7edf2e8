using SollaRix.Server.Contract.Infrastructure;

namespace SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.StreamExports.Events;

/// <summary>
/// Records the actual stop, with completion status and a reason text.
/// </summary>
public class ExportStopped : EventBase
{
    /// <summary>
    ///     Used to indicate if the Export is complete
    /// </summary>
    public bool IsExportComplete { get; set; }

    /// <summary>
    /// Free text describing why the export stopped.
    /// </summary>
    public string StopMessage { get; set; }
}
