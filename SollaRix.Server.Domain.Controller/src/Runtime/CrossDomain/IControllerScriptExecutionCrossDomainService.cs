/*
 * Forwards controller script execution events to another domain: full overviews to reconcile lost
 * and updated executions, single updates, export data, and controller-up and lost notices, plus
 * the latest history per test cell read within a shared transaction.
 */
using NorraVio.Device.Messages.Scripts;
using SollaRix.Server.Utils.Server.Database;

namespace SollaRix.Server.Domain.Controller.Runtime.CrossDomain;

public interface IControllerScriptExecutionCrossDomainService {
    Task HandleLostAndUpdatedScriptExecutionsAsync(Guid controllerId, ScriptExecutionsOverviewDto allScriptExecutions);
    Task HandleScriptExecutionUpdateAsync(Guid controllerId, ScriptExecutionOverviewDto scriptExecutionOverview);
    Task HandleDataAsync(NewExportDataDto data);
    Task HandleControllerUpAsync(Guid controllerId);
    Task HandleLostControllersAsync();
    Task<ScriptExecutionHistoryEntry[]> GetMostRecentHistoryForTestCellsAsync(Guid[] testCellIds, SharedTransaction transaction);
}
