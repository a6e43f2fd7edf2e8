/*
 * Wraps another command handler. It logs each command at debug level before it runs, passes failed
 * results to LogUnsuccessfulCommandResult, and logs any exception with the command name and
 * aggregate. The inner result is returned unchanged.
 */
using SollaRix.Server.Contract;
using SollaRix.Server.Contract.Infrastructure.Commands;
using Microsoft.Extensions.Logging;

namespace SollaRix.Server.Handlers;

/// <summary>
/// Logs each command with its sender, the refused ones with their findings, and a failing handler
/// before its exception goes on.
/// </summary>
public class CommandHandlerLogDecorator<T> : IHandleCommand<T> where T : ICommand
{
    private readonly IHandleCommand<T> _inner;
    private readonly ILogger<CommandHandlerLogDecorator<T>> _logger;

    public CommandHandlerLogDecorator(IHandleCommand<T> inner, ILogger<CommandHandlerLogDecorator<T>> logger)
    {
        _inner = inner;
        _logger = logger;
    }

    public async Task<CommandResult> HandleAsync(T command)
    {
        _logger.LogDebug("Handling {CommandName} for {AggregateId} from {SourceType} {SourceId}", command.GetType().Name,
            command.AggregateId, command.SourceType, command.SourceId);
        try
        {
            var result = await _inner.HandleAsync(command).ConfigureAwait(false);
            // Only results with IsSuccessful false are logged here; successful ones add nothing
            // beyond the debug line.
            if (!result.IsSuccessful) result.LogUnsuccessfulCommandResult(command, _logger);
            return result;
        }
        catch (Exception exception)
        {
            _logger.LogError(exception, "Handling {CommandName} for {AggregateId} failed", command.GetType().Name, command.AggregateId);
            // Rethrows with the original stack trace, so the caller still sees the failure after
            // it is logged.
            throw;
        }
    }
}
