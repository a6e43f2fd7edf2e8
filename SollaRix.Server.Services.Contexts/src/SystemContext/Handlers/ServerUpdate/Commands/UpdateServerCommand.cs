/*
 * Update command carrying a root password and a factory-reset flag, both settable at any time
 * after construction.
 */
using SollaRix.Server.Contract.Infrastructure.Commands;

namespace SollaRix.Server.Services.Contexts.SystemContext.Handlers.ServerUpdate.Commands;

public class UpdateServerCommand : CommandBase
{
    public string RootPassword { get; set; }

    public bool FactoryReset { get; set; }
}
