/*
 * Handles ServerRestartCommand in the same shape as the factory reset handler. A command that
 * already carries an Error-severity validation result returns an unsuccessful result before the
 * service is touched. Otherwise the command goes to IServerRestart.ServerRestartAsync. If that
 * call throws, an Error entry with code ServerRestart_1 and the exception message is appended, and
 * the handler returns an unsuccessful result with the AggregateId. If the call completes, the
 * handler returns a successful result for that AggregateId.
 */
using Microsoft.Extensions.Logging;
using SollaRix.Server.Contract;
using SollaRix.Server.Contract.Infrastructure.Commands;
using SollaRix.Server.Services.Contexts.SystemContext.Services.ServerRestart;

namespace SollaRix.Server.Services.Contexts.SystemContext.Handlers.ServerRestart
{
    public class ServerRestartHandler : IHandleCommand<ServerRestartCommand>
    {
        private readonly ILogger<ServerRestartHandler> _logger;
        private readonly IServerRestart _serverRestart;

        public ServerRestartHandler(
            ILogger<ServerRestartHandler> logger,
            IServerRestart serverRestart
        )
        {
            _logger = logger;
            _serverRestart = serverRestart;
        }

        public async Task<CommandResult> HandleAsync(ServerRestartCommand command)
        {
            _logger.LogTrace("Executing {Command} for {AggregateId}", nameof(ServerRestartCommand), command.AggregateId);

            // A command carrying any Error-severity entry is turned away before the restart
            // service is called.
            if (command
                .ValidationResult
                .Any(item => item.Severity == ValidationErrorEnumeration.Error))
            {
                return command.ToUnsuccessfulCommandResult(_logger);
            }

            try
            {
                // Only this call sits inside the try, so only its exceptions are converted into a
                // failed result.
                await _serverRestart
                    .ServerRestartAsync(command)
                    .ConfigureAwait(false);
            }
            catch (Exception ex)
            {
                // The appended sequence replaces the command's ValidationResult, so the new error
                // is present when the unsuccessful result is built.
                command.ValidationResult = command.ValidationResult.Append(
                                                new ValidationResult
                                                {
                                                    Severity = ValidationErrorEnumeration.Error,
                                                    ErrorMessage = ex.Message,
                                                    ErrorCode = "ServerRestart_1"
                                                }
                                            );

                return command.ToUnsuccessfulCommandResult(_logger, command.AggregateId);
            }

            return new CommandResult
            {
                AggregateId = command.AggregateId,
                IsSuccessful = true
            };
        }
    }
}
