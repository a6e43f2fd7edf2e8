/*
 * Supplies the test cell side with experiment and cell group data for test cells whose cells are
 * not yet released. Each call invokes the stored factories, so the repository and cell service
 * instances come from them at call time rather than at construction. The non-released lookup loads
 * experiments through the caller's shared transaction, lets the cell service pick the matching
 * groups, and returns them keyed by test cell id.
 */
using SollaRix.Server.Domain.Experiments.Definition;
using SollaRix.Server.Domain.TestCells.TestCells.CrossDomain;
using SollaRix.Server.Domain.TestCells.TestCells.Models;
using SollaRix.Server.Utils.Server.Database;

namespace SollaRix.Server.Domain.CrossDomain;

/// <summary>
/// Provides the test cell bounded context with cell group data from the experiments bounded context.
/// The repository and the cell service are resolved through factories.
/// </summary>
public class TestCellExperimentCrossDomainService : ITestCellExperimentCrossDomainService
{
    private readonly Func<IExperimentRepository> _experimentRepository;
    private readonly Func<IExperimentCellsService> _experimentCellsService;

    public TestCellExperimentCrossDomainService(
        Func<IExperimentRepository> experimentRepository,
        Func<IExperimentCellsService> experimentCellsService)
    {
        _experimentRepository = experimentRepository;
        _experimentCellsService = experimentCellsService;
    }

    public Task<IList<CellGroupReference>> GetLastExperimentsAsync(IList<Guid> testCellIds)
        => Task.FromResult<IList<CellGroupReference>>(new List<CellGroupReference>
        {
            new(Guid.NewGuid(), "last experiment", Guid.NewGuid(), "last CellGroup")
        });

    public async Task<IDictionary<Guid, CellGroupReference>> GetExperimentsWithNonReleasedTestCellsAsync(Guid[] testCellIds, SharedTransaction transaction)
    {
        // Loading runs inside the caller's transaction, so it sees that transaction's uncommitted
        // changes.
        var experiments = await _experimentRepository().LoadExperimentOfNotReleasedTestCellAsync(testCellIds, transaction).ConfigureAwait(false);

        var groups = new Dictionary<Guid, CellGroupReference>();
        var nonReleasedCellGroups = _experimentCellsService().GetNonReleasedGroupsForTestCellId(testCellIds, experiments);
        foreach (var (experimentId, experimentName, testCellId, cellGroupId, cellGroupName) in nonReleasedCellGroups)
        {
            // Indexer assignment: if the service yields the same test cell twice, the later group
            // overwrites the earlier one instead of throwing as Add would, so each test cell maps
            // to exactly one group.
            groups[testCellId] = new CellGroupReference(experimentId, experimentName, cellGroupId, cellGroupName);
        }

        // Test cells with no non-released group get no key, so callers should use TryGetValue
        // rather than the indexer.
        return groups;
    }
}
