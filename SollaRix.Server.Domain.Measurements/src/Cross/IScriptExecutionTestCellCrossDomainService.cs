using SollaRix.Server.Contract.Notifications;
using SollaRix.Server.Domain.Measurements.Executables;
using SollaRix.Server.Utils.Server.Database;

namespace SollaRix.Server.Domain.Measurements.Cross;

/// <summary>
/// Keeps test cell records consistent with the executions an experiment is about to start.
/// </summary>
public interface IScriptExecutionTestCellCrossDomainService
{
    /// <summary>
    ///     Prepares everything in the background related to the testCell table for the story with experiments.
    ///     It will repair or update things in the testCell table.
    /// </summary>
    /// <param name="experiment">List of all starting script executions by test cell</param>
    Task<IList<NotificationObject?>> UpdateOnExperimentStartAsync(ExecutableScript[] experiment, SharedTransaction transaction);
}
