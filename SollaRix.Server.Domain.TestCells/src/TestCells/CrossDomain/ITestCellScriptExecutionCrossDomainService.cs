/*
 * Contract toward script executions, each query running within a shared transaction. It offers
 * lookups by pairs of test cell id and build number, latest executions by test cell id, and
 * executions for sets of cell builds. It also lists active execution ids.
 */
using SollaRix.Server.Domain.TestCells.Contract.Requests;
using SollaRix.Server.Utils.Server.Database;
using System;
using System.Threading.Tasks;

namespace SollaRix.Server.Domain.TestCells.TestCells.CrossDomain;

public interface ITestCellScriptExecutionCrossDomainService
{
    Task<LastScriptExecution[]> GetScriptExecutionForTestCellsAsync(TestCellIdBuildNumber[] testCellIdBuildNumbers, SharedTransaction transaction); 

    Task<LastScriptExecution[]> GetLatestScriptExecutionForTestCellsAsync(Guid[] testCellIds, SharedTransaction transaction);
    Task<LastScriptExecution[]> LoadMostRecentByTestCellAndBuildIdsAsync(TestCellIdBuildNumber[] ids, SharedTransaction transaction);
    Task<TestCellScriptExecutionDto[]> ListExecutionsForTestCellBuildsAsync(TestCellBuildsForTestCellDto[] requestCells, SharedTransaction transaction);
    /// <summary>
    /// Results come back as flat id pairs, not grouped by test cell.
    /// </summary>
    Task<(Guid testCellId, Guid executionId)[]> ListActiveExecutionIdsForTestCellAsync(Guid[] testCellIds, SharedTransaction transaction);
}
