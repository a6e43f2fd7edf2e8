/*
 * Declares the test-cell operations the experiment domain calls: loading cells by id or by
 * experiment, sending an update notification, adding or updating a cell build, disassembling a
 * cell and listing the script executions for one build. Every member except NotifyOnUpdateAsync
 * takes a SharedTransaction supplied by the caller.
 */
using SollaRix.Server.Contract.Notifications;
using SollaRix.Server.Domain.Common.Contract.DynamicFields;
using SollaRix.Server.Domain.Experiments.Definition.Models;
using SollaRix.Server.Domain.TestCells.Contract.Requests;
using SollaRix.Server.Utils.Server.Database;

namespace SollaRix.Server.Domain.Experiments.Definition.Cross;

public interface IExperimentTestCellCrossDomainService
{
    public Task<ExperimentTestCell[]> LoadEntitiesByIdsAsync(Guid[] testCellIds, SharedTransaction transaction);
    public Task<ExperimentTestCell[]> LoadEntitiesByIdsAsync(Experiment[] testCellIds, SharedTransaction transaction);
    public Task NotifyOnUpdateAsync(Guid testCellId, string reason);
    /// <summary>
    /// Returns a tuple of the assembly id and a list of notifications whose entries may be null.
    /// </summary>
    public Task<(int assemblyId, IList<NotificationObject?> notifications)> AddOrUpdateCellBuildAsync(ExperimentTestCell experimentTestCell, IDynamicField[] fields, SharedTransaction transaction);
    public Task DisassembleAsync(ExperimentTestCell testCell, SharedTransaction transaction);
    public Task<TestCellScriptExecutionDto[]> GetExecutionsForTestCellBuildAsync(Guid testCellId, int cellBuildNumber, SharedTransaction transaction);
}
