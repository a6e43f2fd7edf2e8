/*
 * Defines a paged request for one measurement's log lines, filtered by severities and a text
 * string, plus an entry type holding one message with its severity and timings.
 */
using System;
using SollaRix.Server.Contract.Infrastructure.Queries;
using SollaRix.Server.Contract.Infrastructure.Queries.Queries;

namespace SollaRix.Server.Contract.Contexts.ExperimentContext.Saga.StreamLogExecutions;

public class GetFilteredStreamLogQuery : PagedQueryRequestBase
{
    public Guid MeasurementId { get; set; }

    /// <summary>
    /// An array, so a single request can name several severity levels at once.
    /// </summary>
    public ControllerLogDataSeverity[] Severity{ get; set; }

    public string Filter { get; set; }
}

public class MeasurementLogDataEntry : IResponse
{
    public Guid MeasurementId { get; set; }

    public ControllerLogDataSeverity Severity { get; set; }

    public string Message { get; set; }

    public DateTimeOffset Created { get; set; }

    /// <summary>
    /// A duration rather than a point in time, kept alongside the Created timestamp.
    /// </summary>
    public TimeSpan TimeFromHardware { get; set; }
    public Guid ResponseId { get; set; }
    public bool IsSuccessful { get; set; }
}
