/*
 * Turns a log entry into a SetLastErrorVisible command, carrying its message and hardware time
 * along with the execution's channel and measurement. The command is sent to the aggregate named
 * by the execution's ExperimentCellId, not its channel id. Severity is always set to Error,
 * whatever the entry's own severity is, so callers must pick out the error entries themselves.
 */
using SollaRix.Server.Contract.Contexts.ExperimentContext.Saga.StreamLogExecutions;
using SollaRix.Server.Contract.Infrastructure.Commands;
using SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.ExperimentExecutionChannels.Commands;

namespace SollaRix.Server.Services.Contexts.ExperimentContext.Sagas.StreamLogExecutions;

public class StreamLogExecutionLastErrorWriter
{
    private readonly StreamLogExecution _execution;
    private readonly IHandleCommand<SetLastErrorVisible> _setLastLogErrorVisibleHandler;

    public StreamLogExecutionLastErrorWriter(
        IHandleCommand<SetLastErrorVisible> setLastLogErrorVisibleHandler,
        StreamLogExecution execution)
    {
        _setLastLogErrorVisibleHandler = setLastLogErrorVisibleHandler;
        _execution = execution;
    }

    public async Task WriteAsync(MeasurementLogDataEntry logEntry)
    {
        // Each call gets a fresh correlation id and IgnoreConcurrency set to true. The call
        // completes once the handler's HandleAsync completes.
        await _setLastLogErrorVisibleHandler
            .HandleAsync(new SetLastErrorVisible
            {
                Message = logEntry.Message,
                Severity = ControllerLogDataSeverity.Error,

                // Aggregate
                AggregateId = _execution.ExperimentCellId,
                ChannelId = _execution.ChannelId,
                CorrelationId = Guid.NewGuid(),
                IgnoreConcurrency = true,
                MeasurementId = _execution.MeasurementId,

                TimeFromHardware = logEntry.TimeFromHardware
            })
            .ConfigureAwait(false);
    }
}
