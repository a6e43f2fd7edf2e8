/*
 * Command carrying a RootPassword that can be set only in an object initializer.
 */
using SollaRix.Server.Contract.Infrastructure.Commands;

namespace SollaRix.Server.Services.Contexts.SystemContext.Handlers.FactoryReset
{
    public class FactoryResetCommand : CommandBase
    {
        public string RootPassword { get; init; }

        public FactoryResetCommand() { }
    }
}
