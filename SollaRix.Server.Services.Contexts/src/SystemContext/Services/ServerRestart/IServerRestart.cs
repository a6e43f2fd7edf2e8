/*
 * Service contract that restarts the server from a ServerRestartCommand and reports the last log
 * as a RunCommandResult, mirroring the factory reset contract.
 */
using System.Threading.Tasks;
using SollaRix.Server.Services.Contexts.SystemContext.Handlers.ServerRestart;
using SollaRix.Server.Services.Contexts.SystemContext.Services.ScriptRunners;

namespace SollaRix.Server.Services.Contexts.SystemContext.Services.ServerRestart;

public interface IServerRestart
{
    public Task ServerRestartAsync(ServerRestartCommand command);
    public Task<RunCommandResult> GetLastLogAsync();
}
