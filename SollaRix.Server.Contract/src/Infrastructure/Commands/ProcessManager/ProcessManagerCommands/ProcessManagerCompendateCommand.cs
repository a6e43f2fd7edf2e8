/*
 * Wraps a command and its handler as the undo action of a step. Execution, version resolution and
 * result handling are inherited unchanged; only CommandType marks it as Compensation.
 */
using Microsoft.Extensions.Logging;

namespace SollaRix.Server.Contract.Infrastructure.Commands.ProcessManager.ProcessManagerCommands;

public class ProcessManagerCompendateCommand<T> : ProcessManagerCommand<T> where T : ICommand
{
    public ProcessManagerCompendateCommand(ILogger logger, IAggregateRepository repository,
        IHandleCommand<T> commandHandler, T command,ProcessManagerVersionNumberResolver versionNumberResolver
        ) : base(logger, repository, commandHandler, command,versionNumberResolver)
    {
    }

    public override ProcessManagerCommandType CommandType => ProcessManagerCommandType.Compensation;
}
