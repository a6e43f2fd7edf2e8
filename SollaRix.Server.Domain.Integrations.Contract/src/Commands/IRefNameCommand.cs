/*
 * Shared shape for commands that name an entity by reference and carry an optional name.
 */
using SollaRix.Server.Domain.Integrations.Contract.References;

namespace SollaRix.Server.Domain.Integrations.Contract.Commands
{
    public interface IRefNameCommand
    {
        Ref Ref { get; }
        string? Name { get; }
    }
}
