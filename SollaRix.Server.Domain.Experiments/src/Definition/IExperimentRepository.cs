using SollaRix.Server.Domain.Experiments.Definition.Models;
using SollaRix.Server.Utils.Server.Database;

namespace SollaRix.Server.Domain.Experiments.Definition;

public interface IExperimentRepository : IDefaultRepository<Experiment>
{
    /// <summary>
    /// Experiments not yet closed whose name matches the filter, one page of them.
    /// </summary>
    Task<Experiment[]> LoadAllOpenAsync(string searchFilter, int pageNumber, int pageSize, SharedTransaction transaction);

    Task<Experiment[]> LoadAllPagedAsync(string searchFilter, int pageNumber, int pageSize, SharedTransaction transaction);

    Task<long> CountByStateAsync(ExperimentState[] states, string searchTerm, SharedTransaction transaction);

    Task<long> CountAllOpenAsync(string searchFilter, int pageNumber, int pageSize, SharedTransaction transaction);

    Task<long> CountByNameAsync(string name, SharedTransaction transaction);

    /// <summary>
    /// Experiments that still hold one of these test cells (not released from their groups).
    /// </summary>
    Task<Experiment[]> LoadExperimentOfNotReleasedTestCellAsync(Guid[] testCellIds, SharedTransaction transaction);

    /// <summary>
    /// The id of the experiment before or after this one in number order; null at either end.
    /// </summary>
    Task<Guid?> FindNeighbourExperimentAsync(Guid experimentId, bool nextOnOrder, bool withExecutions, SharedTransaction transaction);

    Task<Experiment?> LoadByNameAsync(string name, SharedTransaction transaction);
}

/// <summary>
/// The running number given to each new experiment.
/// </summary>
public interface IExperimentCounterRepository
{
    /// <summary>
    /// The number the next experiment gets; reading it does not advance the counter.
    /// </summary>
    Task<long> GetNextAsync(SharedTransaction transaction);

    Task IncrementAsync(SharedTransaction transaction);
}

public interface IExperimentService
{
    /// <summary>
    /// Deletes those of the experiments whose deletion was requested while they still ran.
    /// </summary>
    Task DeleteExperimentIfAlreadyRequestedAsync(Guid[] experimentIds);
}

public interface IExperimentCellsService
{
    /// <summary>
    /// For each test cell, the groups of the given experiments that still hold it.
    /// </summary>
    List<(Guid ExperimentId, string ExperimentName, Guid TestCellId, Guid ExperimentCellGroupId, string? ExperimentCellGroupName)>
        GetNonReleasedGroupsForTestCellId(Guid[] testCellIds, Experiment[] nonReleasedExperiments);
}
