/*
 * Holds the ids of one stream log execution: measurement, channel, device, experiment cell and
 * execution. The response id and version number come from ResponseBase.
 */
using SollaRix.Server.Contract.Infrastructure.Queries;
using SollaRix.Server.Contract.Infrastructure.Queries.Queries;

namespace SollaRix.Server.Services.Contexts.ExperimentContext.Sagas.StreamLogExecutions;

public class StreamLogExecution : ResponseBase
{
    public StreamLogExecution(Guid responseId, long versionNumber) : base(responseId, versionNumber)
    {
    }

    public Guid MeasurementId { get; set; }
    public Guid ChannelId { get; set; }
    public Guid DeviceId { get; set; }
    public Guid ExperimentCellId { get; set; }
    public Guid ExperimentExecutionId { get; set; }
}
