/*
 * Contract for creating a system command context and later applying or rolling back its changes.
 */
using System.Threading;
using System.Threading.Tasks;
using SollaRix.Server.Commands.Contract;

namespace SollaRix.Server.Commands;

public interface ISystemCommandContextService
{
    Task RollbackSystemCommandChangesAsync(CommandContext<SystemCommand> context);
    Task ApplySystemCommandChangesAsync(CommandContext<SystemCommand> context);
    CommandContext<SystemCommand> CreateSystemContext(string source, CancellationToken cancellationToken);
}
