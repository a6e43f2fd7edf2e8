/*
 * Service contract that runs a factory reset from a FactoryResetCommand and reports the last log
 * as a RunCommandResult, the same result type the script runner returns.
 */
using System.Threading.Tasks;
using SollaRix.Server.Services.Contexts.SystemContext.Handlers.FactoryReset;
using SollaRix.Server.Services.Contexts.SystemContext.Services.ScriptRunners;

namespace SollaRix.Server.Services.Contexts.SystemContext.Services.FactoryReset;

public interface IFactoryReset
{
    public Task FactoryResetAsync(FactoryResetCommand command);
    public Task<RunCommandResult> GetLastLogAsync();
}
