/*
 * Handles an update command by first requiring the factory-reset flag, then asking the injected
 * updater to start an automatic update with the given root password. An authentication failure
 * becomes a failed result with one validation entry. Any other exception is logged and rethrown to
 * the caller.
 */
using System;
using System.Security.Authentication;
using System.Threading.Tasks;
using SollaRix.Server.Contract.Infrastructure.Commands;
using SollaRix.Server.Services.Contexts.SystemContext.Handlers.ServerUpdate.Commands;
using SollaRix.Server.Services.Contexts.SystemContext.Services.ServerUpdate;
using Microsoft.Extensions.Logging;

namespace SollaRix.Server.Services.Contexts.SystemContext.Handlers.ServerUpdate;

public class ServerUpdateHandler : IHandleCommand<UpdateServerCommand>
{
    private readonly IServerUpdater _updater;
    private readonly ILogger<ServerUpdateHandler> _logger;

    public ServerUpdateHandler(IServerUpdater updater, ILogger<ServerUpdateHandler> logger)
    {
        _updater = updater;
        _logger = logger;
    }

    public async Task<CommandResult> HandleAsync(UpdateServerCommand command)
    {
        
        // A false flag returns a failed result before the updater is touched, so no update starts
        // without a factory reset.
        if(command.FactoryReset == false)
        {
            return new CommandResult
            {
                IsSuccessful = false,
                ValidationResults = new[]
                {
                    new ValidationResult
                    {
                        ErrorCode = "FactoryReset", ErrorMessage = "Factory Reset is mandatory", Severity = ValidationErrorEnumeration.Error
                    }
                }
            };
        }

        try
        {
            // The root password goes to the updater exactly as given, and success here means only
            // that starting the update did not throw.
            await _updater.StartAutomaticUpdateAsync(command.RootPassword).ConfigureAwait(false);
            return new CommandResult { IsSuccessful = true };
        }
        catch (AuthenticationException e)
        {
            // The exception is logged but not rethrown, so the caller sees an ordinary failed
            // result with error code AuthenticationException.
            _logger.LogError(e, "Authentication failed");
            return new CommandResult
            {
                IsSuccessful = false,
                ValidationResults = new[]
                {
                    new ValidationResult
                    {
                        ErrorCode = "AuthenticationException", ErrorMessage = "Authentication failed", Severity = ValidationErrorEnumeration.Error
                    }
                }
            };
        }
        catch (Exception e)
        {
            _logger.LogError(e, "Could not update server");
            // A bare throw keeps the original stack trace while still logging the failure.
            throw;
        }
    }
}
