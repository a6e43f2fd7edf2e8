/*
 * Builds a last-error writer for a given execution. Each Create call invokes the injected delegate
 * once, so every writer holds whatever handler that call returned.
 */
using SollaRix.Server.Contract;
using SollaRix.Server.Contract.Infrastructure.Commands;
using SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.ExperimentExecutionChannels.Commands;

namespace SollaRix.Server.Services.Contexts.ExperimentContext.Sagas.StreamLogExecutions;

public class StreamLogExecutionLastErrorWriterFactory : IFactory<StreamLogExecutionLastErrorWriter, StreamLogExecution>
{
    private readonly Func<IHandleCommand<SetLastErrorVisible>> _setLastLogErrorVisibleHandlerFactory;

    public StreamLogExecutionLastErrorWriterFactory(
        Func<IHandleCommand<SetLastErrorVisible>> setLastLogErrorVisibleHandlerFactory)
    {
        _setLastLogErrorVisibleHandlerFactory = setLastLogErrorVisibleHandlerFactory;
    }

    public StreamLogExecutionLastErrorWriter Create(StreamLogExecution config)
    {
        return new StreamLogExecutionLastErrorWriter(_setLastLogErrorVisibleHandlerFactory(), config);
    }
}
