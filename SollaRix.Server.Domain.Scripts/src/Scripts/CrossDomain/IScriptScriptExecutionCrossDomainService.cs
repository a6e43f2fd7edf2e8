/*
 * Declares what the script domain needs from the script-execution side: pushing script changes,
 * listing the executions of one script within an experiment cell group, and finding a default data
 * view. LiveUpdateScriptAsync is the only member that takes no SharedTransaction.
 */
using SollaRix.Server.Domain.Scripts.Scripts.Models;
using SollaRix.Server.Utils.Server.Database;

namespace SollaRix.Server.Domain.Scripts.Scripts.CrossDomain;

/// <summary>
/// Provide methods needed by the script part of the domain.
/// </summary>
public interface IScriptScriptExecutionCrossDomainService
{
    Task LiveUpdateScriptAsync(Script script);
    Task UpdateScriptIfNecessaryAsync(Script script, SharedTransaction transaction);
    Task<ScriptScriptExecution[]> ListScriptExecutionsForAsync(Guid experimentId, Guid experimentCellGroupId, Guid scriptId, SharedTransaction sharedTransaction);
    Task<Guid?> GetDefaultDataViewAsync(Guid experimentId, Guid sourceScriptId, SharedTransaction transaction);
}
