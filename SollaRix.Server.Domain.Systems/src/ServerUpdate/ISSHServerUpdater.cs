/*
 * Gathers handlers for automatic updates, update-possibility checks and string-returning version
 * queries into one updater contract, plus a separately declared manual update handler.
 */
using SollaRix.Server.Commands;
using SollaRix.Server.Commands.Contract;
using SollaRix.Server.Domain.Systems.Contract.Updates;

namespace SollaRix.Server.Domain.Systems.ServerUpdate;

public interface ISSHServerUpdater :
    ICommandHandler<AutomaticUpdateCommand>,
    ICommandHandler<CheckAutomaticUpdatePossibleCommand>,
    ISingleQueryHandler<GetAvailableVersionQuery, string>,
    ISingleQueryHandler<GetCurrentVersionQuery, string>
{
    Task<ICommandResult> HandleAsync(ManualUpdateCommand command);
}
