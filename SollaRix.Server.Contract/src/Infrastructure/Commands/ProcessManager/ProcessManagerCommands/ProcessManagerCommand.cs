using System.Reflection;
using Microsoft.Extensions.Logging;

namespace SollaRix.Server.Contract.Infrastructure.Commands.ProcessManager.ProcessManagerCommands;

/// <summary>
/// Wraps a command and its handler so the process manager sees only a success flag. Any exception
/// from the handler is logged here and never reaches the manager.
/// </summary>
public abstract class ProcessManagerCommand<T> : IProcessManagerCommand where T : ICommand
{
    private readonly ILogger _logger;
    private readonly IAggregateRepository _repository;

    protected ProcessManagerCommand(ILogger logger, IAggregateRepository repository, IHandleCommand<T> commandHandler,
        T command,ProcessManagerVersionNumberResolver versionNumberResolver)
    {
        _logger = logger;
        _repository = repository;
        CommandHandler = commandHandler;
        Command = command;
        VersionNumberResolver = versionNumberResolver;
    }

    private IHandleCommand<T> CommandHandler { get; }
    private T Command { get; }
    private ProcessManagerVersionNumberResolver VersionNumberResolver { get; }
    public abstract ProcessManagerCommandType CommandType { get; }
    public CommandResult Result { get; set; }

    public async Task<bool> ExecuteAsync()
    {
        var commandName = Command.GetType().Name;
        _logger.LogTrace("Trying to Execute Command {CommandName}", commandName);
        try
        {
            // QuerVersionNumberFromEventStore needs the command to implement ICommunicationObject,
            // otherwise the cast throws. That exception is caught below and reported as false.
            switch (VersionNumberResolver)
            {
                case ProcessManagerVersionNumberResolver.QuerVersionNumberFromEventStore:
                    await SetLastVersionNumberAsync(Command).ConfigureAwait(false);
                    break;
                case ProcessManagerVersionNumberResolver.ExecuteHandlerWithConcurrencyCheck:
                    break;
                default:
                    throw new ArgumentOutOfRangeException();
            }

            // Result keeps the last handler outcome. If this ExecuteAsync instance is run again
            // and throws before this line, the return value still comes from the earlier run.
            var ret = await CommandHandler.HandleAsync(Command).ConfigureAwait(false);
            Result = ret;
            if (!Result.IsSuccessful)
            {
                _logger.LogWarning("command:{Command}, result:{Result}", commandName, Result.IsSuccessful);
            }
        }
        catch (Exception ex)
        {
            _logger.LogError(ex, "Execution of {CommandName} failed", commandName);
        }

        // With no handler result, as when resolution or the handler threw, this counts as failure.
        return Result?.IsSuccessful ?? false;
    }

    private async Task SetLastVersionNumberAsync(ICommunicationObject command)
    {
        // First figure out what type of aggregate we're dealing with by 
        // getting type info from the BelongsToAggregate attribute
        var info = command.GetType().GetCustomAttribute<BelongsToAggregateAttribute>(false);
        // Get the current version number for the aggregate found in the event store
        var version = await _repository.LastVersionNumberAsync(info?.AggregateType, command.AggregateId)
            .ConfigureAwait(false);
        // We can now set the version number on the command.
        // By setting the version number we have contractually expressed
        // the intent of mutating aggregate v+1 for the aggregate in the event store.
        command.VersionNumber = version;
    }
}
