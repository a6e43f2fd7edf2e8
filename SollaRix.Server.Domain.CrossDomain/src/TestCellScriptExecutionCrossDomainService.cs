/*
 * Answers test cell queries about script executions by looking them up either by test cell id or
 * by test cell id and build number. The build-number methods make a second query for the
 * script-execution test cell entities with the same ids and read the build number from them.
 * Results are mapped to LastScriptExecution or TestCellScriptExecutionDto. Every read runs in the
 * caller's SharedTransaction. Three methods return an empty array at once on empty input; the two
 * list methods have no such guard.
 */
using SollaRix.Server.Domain.Common.Contract.ScriptExecutions;
using SollaRix.Server.Domain.Measurements;
using SollaRix.Server.Domain.Measurements.Models;
using SollaRix.Server.Domain.TestCells.Contract.Requests;
using SollaRix.Server.Domain.TestCells.TestCells.CrossDomain;
using SollaRix.Server.Utils.Server.Database;

namespace SollaRix.Server.Domain.CrossDomain;

/// <summary>
/// Query service for connecting TestCell domain with ScriptExecution to query data. 
/// </summary>
public class TestCellScriptExecutionCrossDomainService : ITestCellScriptExecutionCrossDomainService
{
    private IScriptExecutionRepository _scriptExecutionRepository;
    private IScriptExecutionTestCellRepository _scriptExecutionTestCellRepository;

    /// <summary>
    /// Initializes a new instance of the <see cref="TestCellScriptExecutionCrossDomainService"/> class.
    /// </summary>
    /// <param name="scriptExecutionRepository">ScriptExecution.</param>
    public TestCellScriptExecutionCrossDomainService(
        IScriptExecutionRepository scriptExecutionRepository,
        IScriptExecutionTestCellRepository scriptExecutionTestCellRepository)
    {
        _scriptExecutionRepository = scriptExecutionRepository;
        _scriptExecutionTestCellRepository = scriptExecutionTestCellRepository;
    }

    /// <inheritdoc />
    public async Task<LastScriptExecution[]> GetLatestScriptExecutionForTestCellsAsync(Guid[] testCellIds, SharedTransaction transaction)
    {
        // An empty id array returns early, so no query reaches the repository.
        if (testCellIds.Length == 0)
        {
            return [];
        }

        // One row per execution loaded here; the build number is not filled in by this method.
        var scriptExecutions = await _scriptExecutionRepository
            .LoadMostRecentByTestCellIdsAsync(testCellIds, transaction)
            .ConfigureAwait(false);

        return scriptExecutions
            .Select(se => new LastScriptExecution
            {
                TestCellId = se.TestCell.TestCellId,
                ExperimentId = se.Experiment.ExperimentId,
                ExperimentName = se.Experiment.ExperimentName,
                CellGroupId = se.Experiment.ExperimentCellGroupId,
                CellGroupName = se.Experiment.ExperimentCellGroupName
            })
            .ToArray();
    }

    /// <inheritdoc />
    public async Task<LastScriptExecution[]> LoadMostRecentByTestCellAndBuildIdsAsync(TestCellIdBuildNumber[] testCellIdBuildNumbers, SharedTransaction transaction)
    {
        if (testCellIdBuildNumbers.Length == 0)
        {
            return [];
        }

        // The request pairs are converted to the TestCellBuildId keys the repository takes; order
        // and duplicates are kept as given.
        var idsRequested = testCellIdBuildNumbers
            .Select(n => new TestCellBuildId(n.TestCellId, n.CellBuildNumber))
            .ToArray();
        var scriptExecutions = await _scriptExecutionRepository
            .LoadMostRecentByTestCellAndBuildIdsAsync(idsRequested, transaction)
            .ConfigureAwait(false);

        // The build number comes from these entities, not from the execution, so they are loaded
        // with the execution ids and matched back by Id below.
        var scriptExecutionTestCells = await _scriptExecutionTestCellRepository
            .LoadEntitiesByIdsAsync(scriptExecutions.Select(se => se.Id).ToArray(), transaction)
            .ConfigureAwait(false);

        // First throws InvalidOperationException if no entity with the execution's Id was loaded.
        // IsRunning is true only for the Running state, so for example a finished execution gives
        // false.
        return scriptExecutions
            .Select(se => new LastScriptExecution
            {
                TestCellId = se.TestCell.TestCellId,
                CellBuildNumber = scriptExecutionTestCells.First(cell => cell.Id == se.Id).CellBuildNumber,
                ExperimentId = se.Experiment.ExperimentId,
                ExperimentName = se.Experiment.ExperimentName,
                CellGroupId = se.Experiment.ExperimentCellGroupId,
                CellGroupName = se.Experiment.ExperimentCellGroupName,
                IsRunning = se.State == ScriptExecutionState.Running
            })
            .ToArray();
    }
    
    /// <inheritdoc />
    public async Task<LastScriptExecution[]> GetScriptExecutionForTestCellsAsync(TestCellIdBuildNumber[] testCellIdBuildNumbers, SharedTransaction transaction)
    {
        if (testCellIdBuildNumbers.Length == 0)
        {
            return [];
        }

        var idsRequested = testCellIdBuildNumbers
            .Select(n => new TestCellBuildId(n.TestCellId, n.CellBuildNumber))
            .ToArray();
        // Unlike the method above, this uses LoadAllByCellBuildsAsync instead of the most-recent
        // lookup.
        var scriptExecutions = await _scriptExecutionRepository
            .LoadAllByCellBuildsAsync(idsRequested, transaction)
            .ConfigureAwait(false);

        var scriptExecutionTestCells = await _scriptExecutionTestCellRepository
            .LoadEntitiesByIdsAsync(scriptExecutions.Select(se => se.Id).ToArray(), transaction)
            .ConfigureAwait(false);
        
        // IsRunning is not set here, so it keeps its default value.
        return scriptExecutions
            .Select(se => new LastScriptExecution
            {
                TestCellId = se.TestCell.TestCellId,
                CellBuildNumber = scriptExecutionTestCells.First(cell => cell.Id == se.Id).CellBuildNumber,
                ExperimentId = se.Experiment.ExperimentId,
                ExperimentName = se.Experiment.ExperimentName,
                CellGroupId = se.Experiment.ExperimentCellGroupId,
                CellGroupName = se.Experiment.ExperimentCellGroupName
            })
            .ToArray();
    }

    /// <inheritdoc />
    public async Task<TestCellScriptExecutionDto[]> ListExecutionsForTestCellBuildsAsync(TestCellBuildsForTestCellDto[] requestCells, SharedTransaction transaction)
    {
        // There is no empty-input guard, so an empty request still reaches both repositories.
        var ids = requestCells.Select(i => new TestCellBuildId(i.TestCellId, i.CellBuildNumber)).ToArray();
        var scriptExecutions = await _scriptExecutionRepository.LoadAllByCellBuildsAsync(ids, transaction).ConfigureAwait(false);
        var scriptExecutionTestCells = await _scriptExecutionTestCellRepository
            .LoadEntitiesByIdsAsync(scriptExecutions.Select(se => se.Id).ToArray(), transaction)
            .ConfigureAwait(false);

        // Each execution becomes one DTO, its build number taken from the matching entity (First
        // throws if none is found) and its experiment converted by ToDto.
        return scriptExecutions.Select(e => new TestCellScriptExecutionDto
        {
            Cell = new TestCellBuildsForTestCellDto
            {
                TestCellId = e.TestCell.TestCellId,
                CellBuildNumber = scriptExecutionTestCells.First(cell => cell.Id == e.Id).CellBuildNumber
            },
            ScriptExecutionId = e.Id,
            Experiment = e.Experiment.ToDto()
        }).ToArray();
    }

    /// <inheritdoc />
    public async Task<(Guid testCellId, Guid executionId)[]> ListActiveExecutionIdsForTestCellAsync(Guid[] testCellIds, SharedTransaction transaction)
    {
        // Only executions the repository loads as running are returned, with no empty-input guard.
        var scriptExecutions = await _scriptExecutionRepository.LoadAllRunningByTestCellsIdsAsync(testCellIds, transaction).ConfigureAwait(false);
        // One pair per loaded execution, so a test cell id appears once for each running execution
        // returned for it.
        return scriptExecutions.Select(e => (e.TestCell.TestCellId, e.Id)).ToArray();
    }
}
