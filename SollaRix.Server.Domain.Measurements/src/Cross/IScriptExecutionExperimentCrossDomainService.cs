/*
 * Lets the measurement domain reach experiment data. It prepares notifications for an experiment
 * and its test cells, loads the executable scripts of an experiment, finds experiments marked for
 * deletion and deletes one on request. Most calls take a SharedTransaction so that they can join
 * the caller's transaction.
 */
using SollaRix.Server.Contract.Notifications;
using SollaRix.Server.Domain.Measurements.Executables;
using SollaRix.Server.Utils.Server.Database;

namespace SollaRix.Server.Domain.Measurements.Cross;

public interface IScriptExecutionExperimentCrossDomainService
{
    string ExperimentEntityName { get; }

    ValueTask<IList<NotificationObject?>> PrepareNotifyExperimentAndTestCellsAsync(Guid experimentId, SharedTransaction transaction);

    /// <summary>
    /// Unlike the overload above, this one targets one script execution and test cell and takes no
    /// transaction.
    /// </summary>
    ValueTask<IList<NotificationObject?>> PrepareNotifyExperimentAndTestCellAsync(Guid experimentId, Guid scriptExecutionId, Guid testCellId);

    Task<ExecutableScript[]> GetExecutableAsync(Guid experimentId, SharedTransaction transaction);

    Task<Guid[]> GetExperimentIdsMarkedForDeletionAsync(SharedTransaction transaction);

    Task DeleteExperimentIfAlreadyRequestedAsync(Guid experimentId);

    /// <summary>
    /// Returns null when no matching executable is found. includeNotStartable widens the search.
    /// </summary>
    Task<ExecutableScript?> GetSpecificExecutableAsync(Guid experimentId, Guid cellGroupId, Guid scriptId, Guid testCellId, bool includeNotStartable, SharedTransaction transaction);
}
