/*
 * Restart command whose only payload is a root password, which can be set only during object
 * initialization.
 */
using SollaRix.Server.Contract.Infrastructure.Commands;

namespace SollaRix.Server.Services.Contexts.SystemContext.Handlers.ServerRestart
{
    public class ServerRestartCommand : CommandBase
    {
        public string RootPassword { get; init; }
    }
}
