/*
 * Builds a StreamLogExecutionWriter for a given execution, calling both injected factories on each
 * Create so every writer gets the logger and read model writer they return at that moment. The
 * saga calls Create once per new processor.
 */
using Microsoft.Extensions.Logging;

using SollaRix.Server.Contract;
using SollaRix.Server.Contract.Contexts.ExperimentContext.Saga.StreamLogExecutions;
using SollaRix.Server.Contract.Infrastructure.Queries;

namespace SollaRix.Server.Services.Contexts.ExperimentContext.Sagas.StreamLogExecutions;

public class StreamLogExecutionWriterFactory : IFactory<StreamLogExecutionWriter, StreamLogExecution>
{
    private readonly Func<ILogger<StreamLogExecutionProcessor>> _loggerFactory;
    private readonly Func<IReadModelWriter<Contract.Contexts.ExperimentContext.Saga.StreamLogExecutions.MeasurementLogDataEntry>> _writerFactory;

    public StreamLogExecutionWriterFactory(Func<ILogger<StreamLogExecutionProcessor>> loggerFactory,
                                           Func<IReadModelWriter<Contract.Contexts.ExperimentContext.Saga.StreamLogExecutions.MeasurementLogDataEntry>> writerFactory)
    {
        _loggerFactory = loggerFactory;
        _writerFactory = writerFactory;
    }

    public StreamLogExecutionWriter Create(StreamLogExecution config)
    {
        return new StreamLogExecutionWriter(_loggerFactory(), _writerFactory(), config);
    }
}
