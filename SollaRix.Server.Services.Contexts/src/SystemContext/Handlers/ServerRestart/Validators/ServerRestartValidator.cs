/*
 * Validator for ServerRestartCommand with no rules beyond those inherited from CommandValidator.
 */
using SollaRix.Server.Contract.Infrastructure.Commands;

namespace SollaRix.Server.Services.Contexts.SystemContext.Handlers.ServerRestart.Validators
{
    public class ServerRestartValidator : CommandValidator<ServerRestartCommand>
    {
        public ServerRestartValidator() { }
    }
}
