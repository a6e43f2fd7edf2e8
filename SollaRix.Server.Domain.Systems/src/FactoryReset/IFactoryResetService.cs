/*
 * Handles the factory reset command; the interface adds nothing else to it.
 */
using SollaRix.Server.Commands;
using SollaRix.Server.Domain.Systems.Contract.Resets;

namespace SollaRix.Server.Domain.Systems.FactoryReset;

public interface IFactoryResetService : ICommandHandler<FactoryResetCommand>;
