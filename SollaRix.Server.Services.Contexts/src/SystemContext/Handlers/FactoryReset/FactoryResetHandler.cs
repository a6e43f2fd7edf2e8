/*
 * Handles FactoryResetCommand, with three possible outcomes. If the command already carries an
 * Error-severity validation result, it is turned away without calling the service. Otherwise the
 * whole command goes to IFactoryReset.FactoryResetAsync. If that call throws, the exception
 * becomes an Error validation result with code FactoryReset_1, and the handler returns an
 * unsuccessful result carrying the AggregateId. If the call returns normally, the handler returns
 * a successful result with the same AggregateId.
 */
using Microsoft.Extensions.Logging;
using SollaRix.Server.Contract;
using SollaRix.Server.Contract.Infrastructure.Commands;
using SollaRix.Server.Services.Contexts.SystemContext.Services.FactoryReset;

namespace SollaRix.Server.Services.Contexts.SystemContext.Handlers.FactoryReset
{
    public class FactoryResetHandler : IHandleCommand<FactoryResetCommand>
    {
        private readonly ILogger<FactoryResetHandler> _logger;
        private readonly IFactoryReset _factoryReset;

        public FactoryResetHandler(
            ILogger<FactoryResetHandler> logger,
            IFactoryReset factoryReset
        )
        {
            _logger = logger;
            _factoryReset = factoryReset;
        }

        public async Task<CommandResult> HandleAsync(FactoryResetCommand command)
        {
            _logger.LogTrace("Executing {Command} for {AggregateId}", nameof(FactoryResetCommand), command.AggregateId);

            // Only entries with Error severity stop the reset here; entries of any other severity
            // let it proceed.
            if (command
                .ValidationResult
                .Any(item => item.Severity == ValidationErrorEnumeration.Error))
            {
                return command.ToUnsuccessfulCommandResult(_logger);
            }

            try
            {
                // ConfigureAwait(false) lets the continuation run without returning to the
                // captured context.
                await _factoryReset
                    .FactoryResetAsync(command)
                    .ConfigureAwait(false);
            }
            catch (Exception ex)
            {
                // The exception message becomes the error text. The extended sequence is assigned
                // back to the command before the unsuccessful result is built from it.
                command.ValidationResult = command.ValidationResult.Append(
                                                new ValidationResult
                                                {
                                                    Severity = ValidationErrorEnumeration.Error,
                                                    ErrorMessage = ex.Message,
                                                    ErrorCode = "FactoryReset_1"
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
