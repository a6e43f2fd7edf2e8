/*
 * Query response for the latest controller log error of an experiment. The constructor only sets
 * the base ids, so severity, message, times and error count are all assigned afterwards.
 */
using SollaRix.Server.Contract.Contexts.ExperimentContext.Saga.StreamLogExecutions;
using SollaRix.Server.Contract.Infrastructure.Queries;

namespace SollaRix.Server.Contract.Contexts.ExperimentContext.Queries.ExperimentLastLogError;

public class LastErrorResponse : ResponseBase
{
    public LastErrorResponse(
        Guid responseId,
        long versionNumber) : base(responseId, versionNumber)
    {
    }

    public ControllerLogDataSeverity Severity { get; set; }

    public string Message { get; set; }

    public DateTimeOffset Created { get; set; }

    /// <summary>
    /// Held as a TimeSpan next to the Created timestamp rather than as a second point in time.
    /// </summary>
    public TimeSpan TimeFromHardware { get; set; }

    public long NumberOfErrors { get; set; }
}
