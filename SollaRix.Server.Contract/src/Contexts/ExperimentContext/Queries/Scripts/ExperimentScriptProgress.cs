using SollaRix.Server.Contract.Contexts.ExperimentContext.Saga.ExperimentLiveData;
using SollaRix.Server.Contract.Infrastructure.Queries;
using SollaRix.Server.Contract.Infrastructure.Streams.LiveData.Data;

namespace SollaRix.Server.Contract.Contexts.ExperimentContext.Queries.Scripts;

/// <summary>
/// Read model for ExperimentScriptProgress projection.
/// </summary>
public class ExperimentScriptProgress : ResponseBase
{
    /// <summary>
    /// Constructor for ExperimentScriptProgress.
    /// </summary>
    /// <param name="responseId"></param>
    /// <param name="versionNumber"></param>
    /// <param name="scriptId"></param>
    /// <param name="dispatcherKey">Unique Identifier for ExprimentLiveDispatcher</param>
    /// <param name="state">State of the script runtime</param>
    public ExperimentScriptProgress(Guid responseId, long versionNumber, Guid scriptId,
        ExperimentLiveDispatcherKey dispatcherKey, ScriptState state)
        : base(responseId, versionNumber)
    {
        // Percentage is not a constructor argument, so a fresh progress record starts at 0 until
        // it is set. Nothing here limits it to the 0 to 100 range.
        ScriptId = scriptId;
        // DispatcherKey and State are stored as given, with no null check.
        DispatcherKey = dispatcherKey;
        State = state;
    }

    /// <summary>
    /// ScriptId of experiments Script.
    /// </summary>
    public Guid ScriptId { get; set; }

    /// <summary>
    /// Percentage value of progress.
    /// </summary>
    public decimal Percentage { get; set; }

    /// <summary>
    /// Unique Identifier for ExprimentLiveDispatcher
    /// </summary>
    public ExperimentLiveDispatcherKey DispatcherKey { get; set; }

    /// <summary>
    /// State of the script runtime
    /// </summary>
    public ScriptState State { get; set; }
}
