/*
 * Connects controller events to experiments by finding the experiments whose test cells are not
 * yet released. The notification path opens its own transaction, turns cell tags into test cells
 * and then into experiments, and commits. Only after that does it send one update notification per
 * experiment. The query path works inside a transaction the caller owns and never commits it. It
 * hands the loaded experiments to the experiment cells service, which picks the non-released
 * groups, and maps each group to a ControllerOpenExperiment.
 */
using NorraVio.Device.Messages.Controllers;
using SollaRix.Server.Contract.Notifications;
using SollaRix.Server.Domain.Controller.Runtime.CrossDomain;
using SollaRix.Server.Domain.Experiments.Definition;
using SollaRix.Server.Domain.TestCells.TestCells.Repositories;
using SollaRix.Server.Utils.Server.Database;

namespace SollaRix.Server.Domain.CrossDomain;

public class ControllerExperimentCrossDomainService : IControllerExperimentCrossDomainService
{
    private readonly INotificationService _notificationService;
    private readonly IExperimentRepository _experimentRepository;
    private readonly ITestCellRepository _testCellRepository;
    /// <summary>
    /// A factory is stored rather than the service itself, and it is invoked each time
    /// GetExperimentsWithNonReleasedTestCellsAsync runs, not in the constructor.
    /// </summary>
    private readonly Func<IExperimentCellsService> _experimentCellsService;
    private readonly ITransactionFactory _transactionFactory;

    public ControllerExperimentCrossDomainService(
        INotificationService notificationService,
        ITransactionFactory transactionFactory,
        IExperimentRepository experimentRepository,
        ITestCellRepository testCellRepository,
        Func<IExperimentCellsService> experimentCellsService)
    {
        _notificationService = notificationService;
        _transactionFactory = transactionFactory;
        _experimentRepository = experimentRepository;
        _testCellRepository = testCellRepository;
        _experimentCellsService = experimentCellsService;
    }

    public async Task NotifyExperimentsOnAutomaticTemperatureControllerAssignmentAsync(List<CellDto> cells)
    {
        // The using declaration disposes the transaction when the method exits, including when a
        // load throws before Commit is reached.
        using var transaction = _transactionFactory.Create();

        // Cells without a tag are dropped before the lookup, so tags ["A", null, "B"] query only
        // "A" and "B".
        var testCells = await _testCellRepository
            .LoadTestCellsByTagsAsync(cells.Where(i => i.CellTag != null).Select(i => i.CellTag!).ToArray(), transaction)
            .ConfigureAwait(false);

        var experiments = await _experimentRepository
            .LoadExperimentOfNotReleasedTestCellAsync(testCells.Select(i => i.Id).ToArray(), transaction)
            .ConfigureAwait(false);

        // The commit happens before the notification loop, so the transaction covers only the two
        // reads and is not held while notifications are sent.
        transaction.Commit();

        // Notifications are awaited one at a time, so a failure skips the remaining experiments.
        // An empty result sends nothing.
        foreach (var experiment in experiments)
        {
            await _notificationService
                .NotifyOnUpdateAsync("Experiment", experiment.Id, nameof(NotifyExperimentsOnAutomaticTemperatureControllerAssignmentAsync))
                .ConfigureAwait(false);
        }
    }

    /// <summary>
    /// The caller supplies and owns the transaction, so this method neither creates nor commits
    /// one.
    /// </summary>
    public async Task<List<ControllerOpenExperiment>> GetExperimentsWithNonReleasedTestCellsAsync(Guid[] testCellIds, SharedTransaction transaction)
    {
        var experiments =
            await _experimentRepository.LoadExperimentOfNotReleasedTestCellAsync(testCellIds, transaction)
                .ConfigureAwait(false);

        var results = new List<ControllerOpenExperiment>();
        // Both the requested test cell ids and the loaded experiments go to the group filter, and
        // each returned group becomes exactly one ControllerOpenExperiment entry.
        results.AddRange(_experimentCellsService()
            .GetNonReleasedGroupsForTestCellId(testCellIds, experiments)
            .Select(g => new ControllerOpenExperiment
            {
                ExperimentId = g.ExperimentId,
                ExperimentName = g.ExperimentName,
                CellGroupId = g.ExperimentCellGroupId,
                CellGroupName = g.ExperimentCellGroupName,
                TestCellId = g.TestCellId
            }));

        return results;
    }
}
