/*
 * Relays controller script activity to the script data collector by wrapping each incoming event
 * in a collector message and awaiting TellAsync. These events are a full execution list, a single
 * execution update, exported data lines, a controller coming up and a lost-controller check. None
 * of them touches the repository. The only database work is the history query, which reads the
 * most recent script executions for test cells inside a transaction the caller owns.
 */
using NorraVio.Device.Messages.Scripts;
using SollaRix.Server.Domain.Controller.Runtime.CrossDomain;
using SollaRix.Server.Domain.Measurements;
using SollaRix.Server.Domain.Measurements.DataCollectors;
using SollaRix.Server.Domain.Measurements.DataCollectors.Messages;
using static SollaRix.Server.Domain.Measurements.DataCollectors.ScriptDataCollector;
using SollaRix.Server.Utils.Server.Database;

namespace SollaRix.Server.Domain.CrossDomain;

public class ControllerScriptExecutionCrossDomainService : IControllerScriptExecutionCrossDomainService
{
    private readonly IScriptDataCollector _scriptDataCollector;
    private readonly IScriptExecutionRepository _scriptExecutionRepository;

    public ControllerScriptExecutionCrossDomainService(
        IScriptDataCollector scriptDataCollector,
        IScriptExecutionRepository scriptExecutionRepository)
    {
        _scriptDataCollector = scriptDataCollector;
        _scriptExecutionRepository = scriptExecutionRepository;
    }

    /// <summary>
    /// The whole set of execution ids currently on the controller is sent in one message rather
    /// than as one message per id.
    /// </summary>
    public async Task HandleLostAndUpdatedScriptExecutionsAsync(Guid controllerId, ScriptExecutionsOverviewDto allScriptExecutions)
    {
        await _scriptDataCollector
            .TellAsync(new AllScriptsOnControllerMessage(
                controllerId,
                allScriptExecutions.ScriptExecutionIds))
            .ConfigureAwait(false);
    }

    public async Task HandleScriptExecutionUpdateAsync(Guid controllerId, ScriptExecutionOverviewDto scriptExecutionOverview)
    {
        // The overview is converted with ToMeasurementDto before it is sent, so the collector
        // receives the measurement form rather than the device DTO.
        await _scriptDataCollector
            .TellAsync(new SingleScriptOnController(controllerId, scriptExecutionOverview.ToMeasurementDto()))
            .ConfigureAwait(false);
    }

    public async Task HandleDataAsync(NewExportDataDto data)
    {
        // The composite execution id is split into its Id and Attempt parts, so lines from
        // different attempts of one execution stay distinct in the message.
        await _scriptDataCollector
            .TellAsync(new DataCollectorMessage(
                data.ScriptExecutionId.Id,
                data.ScriptExecutionId.Attempt,
                data.FileName,
                data.LineNumber,
                data.Values,
                data.Record))
            .ConfigureAwait(false);
    }

    public async Task HandleControllerUpAsync(Guid controllerId)
    {
        await _scriptDataCollector
            .TellAsync(new ControllerUpMessage(controllerId))
            .ConfigureAwait(false);
    }

    /// <summary>
    /// The message carries no controller id or data, unlike HandleControllerUpAsync.
    /// </summary>
    public async Task HandleLostControllersAsync()
    {
        await _scriptDataCollector
            .TellAsync(new CheckLostController())
            .ConfigureAwait(false);
    }

    public async Task<ScriptExecutionHistoryEntry[]> GetMostRecentHistoryForTestCellsAsync(Guid[] testCellIds, SharedTransaction transaction)
    {
        // An empty id array returns an empty array at once, without calling the repository or
        // using the transaction.
        if (!testCellIds.Any())
        {
            return Array.Empty<ScriptExecutionHistoryEntry>();
        }

        // Each loaded execution becomes one history entry, with the experiment, cell group and
        // test cell fields copied up from the nested objects.
        return (await _scriptExecutionRepository.LoadMostRecentByTestCellIdsAsync(testCellIds, transaction).ConfigureAwait(false))
            .Select(se => new ScriptExecutionHistoryEntry
            {
                ScriptExecutionId = se.Id,
                ExperimentId = se.Experiment.ExperimentId,
                ExperimentName = se.Experiment.ExperimentName,
                CellGroupId = se.Experiment.ExperimentCellGroupId,
                CellGroupName = se.Experiment.ExperimentCellGroupName,
                TestCellId = se.TestCell.TestCellId
            })
            .ToArray();
    }
}
