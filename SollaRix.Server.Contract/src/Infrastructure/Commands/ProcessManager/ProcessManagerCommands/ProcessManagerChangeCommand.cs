/*
 * Wraps a command and its handler as the forward action of a step. All execution, including the
 * optional version lookup in the event store, is inherited; only CommandType marks it as Change.
 */
using Microsoft.Extensions.Logging;

namespace SollaRix.Server.Contract.Infrastructure.Commands.ProcessManager.ProcessManagerCommands;

public class ProcessManagerChangeCommand<T> : ProcessManagerCommand<T> where T : ICommand
{
    public ProcessManagerChangeCommand(ILogger logger, IAggregateRepository repository,
        IHandleCommand<T> commandHandler, T command,ProcessManagerVersionNumberResolver versionNumberResolver) : base(logger, repository, commandHandler,
        command,versionNumberResolver)
    {
    }

    public override ProcessManagerCommandType CommandType => ProcessManagerCommandType.Change;
}
