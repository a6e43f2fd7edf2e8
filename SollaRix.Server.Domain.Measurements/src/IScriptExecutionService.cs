/*
 * Declares the script execution service. It answers queries for executions, their scripts,
 * variables, restart context and chart sources. It handles commands that confirm errors, reexport
 * or restart executions and retry a data import. Other methods create executions from executable
 * scripts, update the script an execution runs, list execution ids by experiment, send actions to
 * a controller or stop an execution there, and find a default data view.
 */
using SollaRix.Server.Commands;
using SollaRix.Server.Contract.Notifications;
using SollaRix.Server.Domain.Common.Contract.ScriptExecutions;
using SollaRix.Server.Domain.Common.Contract.Scripts;
using SollaRix.Server.Domain.Measurements.Contract;
using SollaRix.Server.Domain.Measurements.Contract.DataCollectors;
using SollaRix.Server.Domain.Measurements.Contract.Outputs;
using SollaRix.Server.Domain.Measurements.Contract.ScriptExecutions;
using SollaRix.Server.Domain.Measurements.DataCollectors;
using SollaRix.Server.Domain.Measurements.Executables;
using SollaRix.Server.Utils.Common.Results;
using SollaRix.Server.Utils.Server.Database;
using Microsoft.Extensions.Logging;

namespace SollaRix.Server.Domain.Measurements;

public interface IScriptExecutionService :
    ISingleQueryHandler<GetChartSourceForScriptExecutionQuery, ChartSourceDto>,
    ICommandHandler<ConfirmScriptExecutionErrorsCommand>,
    ICommandHandler<ReexportScriptExecutionsCommand>,
    ICommandHandler<RestartScriptExecutionsCommand>,
    ICommandHandler<RetryPatTesterDataImport>,
    ISingleQueryHandler<GetScriptExecutionQuery, ScriptExecutionDto>,
    IListQueryHandler<ListScriptExecutionsQuery, ScriptExecutionDto>,
    ISingleQueryHandler<GetScriptExecutionScriptQuery, ScriptExecutionScriptInfoDto>,
    ISingleQueryHandler<GetScriptExecutionRestartContextQuery, ScriptExecutionRestartContextDto>,
    ISingleQueryHandler<GetScriptExecutionVariablesQuery, ScriptExecutionVariablesOnlyDto>
{
    /// <summary>
    /// Returns the new executions together with the notifications to send; entries in the
    /// notification list may be null.
    /// </summary>
    Task<(List<Models.ScriptExecution> ScriptExecutions, IList<NotificationObject?> Notifications)> CreateScriptExecutionsAsync(ExecutableScript[] executables, SharedTransaction transaction);

    Task UpdateScriptInExecutionAsync(Guid scriptExecutionId, ExperimentScriptTarget experimentScriptTarget, Models.ScriptExecutionScript scriptExecutionScript, SharedTransaction transaction);

    /// <summary>
    /// Takes no transaction, unlike UpdateScriptInExecutionAsync, and identifies the script by
    /// experiment, cell group and script id.
    /// </summary>
    Task LiveUpdateScriptInExecutionsAsync(Guid experimentId, Guid cellGroupId, Guid scriptId);

    string GenerateRelativePathToExperimentDirectory(string experimentName);

    /// <summary>
    /// Same lookup as the overload below, for callers without a transaction.
    /// </summary>
    Task<List<Guid>> ListScriptExecutionByExperimentIdsAsync(Guid[] experimentIds);

    Task<List<Guid>> ListScriptExecutionByExperimentIdsAsync(Guid[] experimentIds, SharedTransaction transaction);

    /// <summary>
    /// The result wraps a bool from the controller action instead of throwing the outcome.
    /// </summary>
    Task<Result<bool>> ExecuteScriptActionOnControllerAsync(BaseScriptExecutionAction scriptExecutionAction);

    Task StopScriptExecutionAsync(Guid controllerId, Guid scriptExecutionId);

    Task<Guid?> GetDefaultDataViewAsync(Guid experimentId, Guid scriptId, SharedTransaction transaction);
}
