/*
 * Declares the script-execution operations the experiment domain uses: creating and starting
 * executions, loading executions by experiment or by execution id, running and stopping script
 * actions, reporting active data collectors, deleting executions, updating a test cell's
 * composition, and checking or building experiment folder paths. The load methods and
 * UpdateCompositionAsync take a SharedTransaction from the caller; the others do not.
 */
using SollaRix.Server.Contract.Notifications;
using SollaRix.Server.Domain.Common.Contract.DynamicFields;
using SollaRix.Server.Domain.Common.Contract.ScriptExecutions;
using SollaRix.Server.Domain.Experiments.Definition.Models;
using SollaRix.Server.Domain.Measurements.Contract.DataCollectors;
using SollaRix.Server.Utils.Common.Results;
using SollaRix.Server.Utils.Server.Database;

namespace SollaRix.Server.Domain.Experiments.Execution.ExecutionControl;

public interface IExperimentScriptExecutionCrossDomainService
{
    /// <summary>
    /// The Result wrapper is itself nullable, so callers must handle a null return as well as a
    /// failed Result before reading the Guid array.
    /// </summary>
    public Task<Result<Guid[]>?> CreateAndStartScriptExecutionsForExperimentAsync(Guid experimentId, Guid[] cellGroupsFilter, Guid[] testCellFilter);
    public Task<ExperimentScriptExecution[]> LoadExecutionsAsync(Experiment[] experiments, bool withDataView, SharedTransaction transaction);
    public Task<ExperimentScriptExecution[]> LoadExecutionsAsync(Guid[] experiments, bool withDataView, SharedTransaction transaction);
    public Task<ExperimentScriptExecution[]> LoadExecutionsByIdAsync(Guid[] requestScriptExecutionIds, SharedTransaction withDataView);
    public Task<Result<bool>> ExecuteScriptActionAsync(BaseScriptExecutionAction action);
    /// <summary>
    /// Along with GenerateExperimentRelativeFolder, this is one of the only two synchronous
    /// members.
    /// </summary>
    public DataCollectorPublicState[] GetActiveExecutions();
    public Task StartDeletingScriptExecutionsByExperimentIdsAsync(Guid[] experimentIds);
    public Task<bool> DoesExperimentFolderExistAsync(string experimentName);
    public string GenerateExperimentRelativeFolder(string experimentName);
    Task StopScriptActionAsync(Guid controllerId, Guid scriptExecutionId);
    public Task<IList<NotificationObject?>> UpdateCompositionAsync(Guid experimentId, Guid groupId, Guid testCellId, int updatedCellBuildNumber, IDynamicField[] fields, SharedTransaction transaction);
}
