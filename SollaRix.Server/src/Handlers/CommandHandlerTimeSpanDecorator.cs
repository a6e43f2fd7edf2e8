/*
 * Wraps another command handler and logs at information level how many milliseconds the call took,
 * with the command name, the result's aggregate id and whether it succeeded.
 */
using SollaRix.Server.Contract.Infrastructure.Commands;
using Microsoft.Extensions.Logging;

namespace SollaRix.Server.Handlers;

/// <summary>
/// Logs how long a command took, with its aggregate and outcome.
/// </summary>
public class CommandHandlerTimeSpanDecorator<T> : IHandleCommand<T> where T : ICommand
{
    private readonly IHandleCommand<T> _inner;
    private readonly ILogger<CommandHandlerTimeSpanDecorator<T>> _logger;

    public CommandHandlerTimeSpanDecorator(IHandleCommand<T> inner, ILogger<CommandHandlerTimeSpanDecorator<T>> logger)
    {
        _inner = inner;
        _logger = logger;
    }

    public async Task<CommandResult> HandleAsync(T command)
    {
        var startTime = DateTimeOffset.Now;
        // An exception here skips the log line, so only commands that complete are timed.
        var result = await _inner.HandleAsync(command).ConfigureAwait(false);
        // TotalMilliseconds keeps fractions, for example 12.5.
        _logger.LogInformation("\"Command\":{Command}, \"TimeSpan\":{CommandTimespan}, \"AggregateId\":{AggregateId}, \"IsSuccessful\":{IsSuccessful}",
            command.GetType().Name, (DateTimeOffset.Now - startTime).TotalMilliseconds, result.AggregateId, result.IsSuccessful);
        return result;
    }
}
