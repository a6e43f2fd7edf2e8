/*
 * Declares data access for script executions on top of the default repository. It covers a paged
 * search with a matching count and loads by experiment, controller, test cell, cell build and
 * state. A lookup by four names carries its body as attribute code. Every method takes a
 * SharedTransaction so that calls can run in the caller's transaction.
 */
using SollaRix.Server.Commands.Attributes;
using SollaRix.Server.Domain.Common.Contract.ScriptExecutions;
using SollaRix.Server.Domain.Measurements.Models;
using SollaRix.Server.Utils.Common.CQRS;
using SollaRix.Server.Utils.Server.Database;

namespace SollaRix.Server.Domain.Measurements;

[GenerateRepositoryImpl]
public interface IScriptExecutionRepository : IDefaultRepository<Domain.Measurements.Models.ScriptExecution>
{
    /// <summary>
    /// CountAsync takes the same search filter, so a page and the total number of matches can come
    /// from one filter.
    /// </summary>
    Task<Domain.Measurements.Models.ScriptExecution[]> LoadPageAsync(string searchFilter, Page page, SharedTransaction transaction);

    Task<long> CountAsync(string searchFilter, SharedTransaction transaction);

    Task<Domain.Measurements.Models.ScriptExecution[]> LoadAllByExperimentIdsAsync(Guid[] experimentIds, SharedTransaction transaction);

    Task<Domain.Measurements.Models.ScriptExecution[]> LoadAllRunningByControllerIdAsync(Guid controllerId, SharedTransaction transaction);

    /// <summary>
    /// Takes an array of controller ids, while the method above takes a single id.
    /// </summary>
    Task<Domain.Measurements.Models.ScriptExecution[]> LoadAllRunningNotByControllerIdAsync(Guid[] controllerIds, SharedTransaction transaction);

    Task<Domain.Measurements.Models.ScriptExecution[]> LoadAllRunningAsync(SharedTransaction transaction);

    Task<Domain.Measurements.Models.ScriptExecution[]> LoadAllNotYetDeletedAsync(SharedTransaction transaction);

    Task<Domain.Measurements.Models.ScriptExecution[]> LoadMostRecentByTestCellIdsAsync(Guid[] testCellIds, SharedTransaction transaction);

    /// <summary>
    /// Returns only the most recent execution per id, while LoadAllByCellBuildsAsync returns every
    /// match.
    /// </summary>
    Task<Domain.Measurements.Models.ScriptExecution[]> LoadMostRecentByTestCellAndBuildIdsAsync(TestCellBuildId[] ids, SharedTransaction transaction);

    Task<Domain.Measurements.Models.ScriptExecution[]> LoadAllByCellBuildsAsync(TestCellBuildId[] ids, SharedTransaction transaction);

    Task<Domain.Measurements.Models.ScriptExecution[]> LoadAllByStateAsync(ScriptExecutionState[] states, SharedTransaction transaction);

    Task<long> CountAllAsync(SharedTransaction transaction);

    Task<Domain.Measurements.Models.ScriptExecution[]> LoadAllRunningByTestCellsIdsAsync(Guid[] testCellIds, SharedTransaction transaction);

    [CustomMethodImplFooter("""
        await using var dbQuery = Database.CreateProcessQuery(
            GetLoadByNamesQuery(experimentName, groupName, scriptName, testCellName),
            transaction: transaction,
            parameters: new Dictionary<string, object?>
            {
                ["@experiment_name"] = experimentName,
                ["@group_name"] = groupName,
                ["@script_name"] = scriptName,
                ["@test_cell_name"] = testCellName
            }
        );
        var list = new List<Domain.Measurements.Models.ScriptExecution>();
        while (await dbQuery.IsNotDoneAsync())
        {
            list.Add(await GetScriptExecutionAsync(dbQuery));
        }
        return list.FirstOrDefault();

    """)]
    Task<Domain.Measurements.Models.ScriptExecution?> LoadByNamesAsync(string experimentName, string groupName, string scriptName, string testCellName, SharedTransaction transaction);
}
