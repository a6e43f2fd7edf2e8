/*
 * Adapts the test cell domain to the experiment domain. It loads test cells and maps them to
 * experiment test cells, forwards cell build updates and script execution queries, and
 * disassembles cells. Every method that takes a SharedTransaction passes it through to the
 * underlying service calls. Disassembly first looks up experiments holding non-released test
 * cells, then hands that result to the test cell service with validation skipped, and finally
 * publishes the notification that call returns.
 */
using SollaRix.Server.Contract.Notifications;
using SollaRix.Server.Domain.Common.Contract;
using SollaRix.Server.Domain.Common.Contract.DynamicFields;
using SollaRix.Server.Domain.Common.Contract.TestCells;
using SollaRix.Server.Domain.Experiments.Definition;
using SollaRix.Server.Domain.Experiments.Definition.Cross;
using SollaRix.Server.Domain.Experiments.Definition.Models;
using SollaRix.Server.Domain.TestCells.TestCells;
using SollaRix.Server.Domain.TestCells.TestCells.CrossDomain;
using SollaRix.Server.Domain.TestCells.TestCells.Models;
using SollaRix.Server.Utils.Server.Database;

namespace SollaRix.Server.Domain.CrossDomain;

public class ExperimentTestCellCrossDomainService : IExperimentTestCellCrossDomainService
{
    private readonly INotificationService _notificationService;
    private readonly ITestCellExperimentCrossDomainService _testCellExperimentCrossDomainService;
    private readonly ITestCellService _testCellService;
    private readonly ITestCellScriptExecutionCrossDomainService _testCellScriptExecutionCrossDomainService;

    public ExperimentTestCellCrossDomainService(
        INotificationService notificationService,
        ITestCellExperimentCrossDomainService testCellExperimentCrossDomainService,
        ITestCellService testCellService, ITestCellScriptExecutionCrossDomainService testCellScriptExecutionCrossDomainService)
    {
        _notificationService = notificationService;
        _testCellExperimentCrossDomainService = testCellExperimentCrossDomainService;
        _testCellService = testCellService;
        _testCellScriptExecutionCrossDomainService = testCellScriptExecutionCrossDomainService;
    }


    /// <summary>
    /// The id, tag, PatButton and PatCellType are copied. The latest assembled build goes through
    /// ToExperimentDto, which gives a null CellBuild when the test cell has no such build.
    /// </summary>
    public async Task<ExperimentTestCell[]> LoadEntitiesByIdsAsync(Guid[] testCellIds, SharedTransaction transaction)
    {
        var testCells = await _testCellService.LoadTestCellsByIdsAsync(testCellIds, transaction).ConfigureAwait(false);
        return testCells.Select(i =>
        {
            var testCellPatStatus = i.PatCellType;
            return new ExperimentTestCell(i.Id, i.CellTag)
            {
                PatButton = i.PatButton,
                TestCellPatCellType = testCellPatStatus,
                CellBuild = i.LatestAssembledBuild.ToExperimentDto(),
            };
        }).ToArray();
    }


    /// <summary>
    /// Only the cell's id is taken from experimentTestCell, and the service's count and
    /// notification tuple is returned unchanged.
    /// </summary>
    public async Task<(int, IList<NotificationObject?>)> AddOrUpdateCellBuildAsync(
        ExperimentTestCell experimentTestCell, IDynamicField[] fields, SharedTransaction transaction)
    {
        return await _testCellService
            .AddOrUpdateCurrentCellBuildAsync(experimentTestCell.Id, fields, transaction)
            .ConfigureAwait(false);
    }


    public async Task DisassembleAsync(
        ExperimentTestCell experimentTestCell, SharedTransaction transaction)
    {
        // The lookup covers only this one cell. Its result becomes the experiments argument of the
        // disassembly call that follows.
        var testCellIdsForExperiments =
            await _testCellExperimentCrossDomainService
                .GetExperimentsWithNonReleasedTestCellsAsync(new[] { experimentTestCell.Id }, transaction)
                .ConfigureAwait(false);

        var notification =
            await _testCellService.DisassembleAsync(
                experimentTestCell.Id, testCellIdsForExperiments, skipValidation: true, transaction).ConfigureAwait(false);
        // Publishing happens only after disassembly returns, so an exception there means nothing
        // is sent. The single notification goes into a one-element list even when it is null,
        // since the list allows null entries.
        await _notificationService.NotifyAsync(new List<NotificationObject?> { notification }).ConfigureAwait(false);
    }


    public async Task<TestCells.Contract.Requests.TestCellScriptExecutionDto[]> GetExecutionsForTestCellBuildAsync(
        Guid testCellId, int cellBuildNumber, SharedTransaction transaction)
    {
        // The single cell id and build number are wrapped in a one-element request array for the
        // batch listing call.
        return await _testCellScriptExecutionCrossDomainService.ListExecutionsForTestCellBuildsAsync(
            new[]
            {
                new TestCells.Contract.Requests.TestCellBuildsForTestCellDto
                {
                    CellBuildNumber = cellBuildNumber, TestCellId = testCellId
                },
            }, transaction).ConfigureAwait(false);
    }


    public async Task<ExperimentTestCell[]> LoadEntitiesByIdsAsync(
        Experiments.Definition.Models.Experiment[] experiments, SharedTransaction transaction)
    {
        // Flattens every group's cells across all experiments and removes repeated test cell ids
        // with a hash set, so a cell shared by experiments is loaded once. For example, cells
        // {A,B} and {B,C} load ids A, B and C.
        var testCellIds = experiments.SelectMany(i => i.Groups).SelectMany(g => g.Cells).Select(c => c.TestCellId).ToHashSet()
            .ToArray();
        return await LoadEntitiesByIdsAsync(testCellIds, transaction).ConfigureAwait(false);
    }
    
    
    public async Task NotifyOnUpdateAsync(Guid testCellId, string reason)
    {
        // The notification is keyed by the TestCell type name and the cell id and does not take
        // the transaction.
        await _notificationService.NotifyOnUpdateAsync(nameof(TestCell), testCellId, reason).ConfigureAwait(false);
    }
}
