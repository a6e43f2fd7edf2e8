/*
 * Holds running experiment executions in memory, keyed by execution id, and finds them or their
 * cells either by id path (execution, cell group, cell, script) or by device and channel. Lookups
 * by device and channel scan every cell of every execution. The change methods mutate the cached
 * objects in place and return the execution so the caller can pass on its new state.
 */
using System.Collections.Concurrent;
using SollaRix.Server.Contract.Contexts.ExperimentContext.Aggregate.ExperimentExecutionChannels;

namespace SollaRix.Server.Services.Contexts.ExperimentContext.Sagas.ExperimentExecutions;

/// <summary>
/// In-memory state of the running experiment executions, shared (single instance) by the execution
/// saga, which writes it, and the device and stream handlers, which look cells up by device and
/// channel. Every change returns the changed execution, or null when the id is unknown.
/// </summary>
public class ExperimentExecutionCache : IExperimentExecutionCache
{
    private readonly ConcurrentDictionary<Guid, ExperimentExecution> _executions = new();

    public ConcurrentDictionary<Guid, ExperimentFieldList> FieldListCache { get; set; } = new();

    /// <summary>
    /// ConcurrentDictionary.Values is a snapshot taken at call time; the executions in it are the
    /// same instances that the change methods modify.
    /// </summary>
    public IEnumerable<ExperimentExecution> GetAll() => _executions.Values;

    /// <summary>
    /// Setting through the indexer replaces an execution with the same ResponseId instead of
    /// throwing, and the given object is returned.
    /// </summary>
    public ExperimentExecution AddExperiment(ExperimentExecution experiment) => _executions[experiment.ResponseId] = experiment;

    public ExperimentExecution RemoveExperiment(Guid experimentId) => _executions.TryRemove(experimentId, out var removed) ? removed : null;

    public ExperimentExecution Get(Guid experimentExecutionId) => _executions.TryGetValue(experimentExecutionId, out var execution) ? execution : null;

    /// <summary>
    /// The cell is matched with Contains, which uses Cell's equality.
    /// </summary>
    public ExperimentExecution Get(Cell cell) => GetAll().FirstOrDefault(execution => Cells(execution).Contains(cell));

    public ExperimentExecution Get(Guid deviceId, Guid channelId, CellExecutionStateEnum state) =>
        GetAll().FirstOrDefault(execution => Cells(execution).Any(cell => cell.DeviceId == deviceId && cell.ChannelId == channelId && cell.State == state));

    public async Task<ExperimentExecution> GetOrWaitAsync(Guid deviceId, Guid channelId, CellExecutionStateEnum state)
    {
        // Polls up to 50 times, 100 ms apart, so a caller waits at most about 5 seconds before
        // getting null; a match on the first try returns at once.
        for (var i = 0; i < 50; i++)
        {
            var execution = Get(deviceId, channelId, state);
            if (execution != null) return execution;
            await Task.Delay(100).ConfigureAwait(false);
        }

        return null;
    }

    public ExperimentExecution GetRunning(Guid deviceId, Guid channelId) => Get(deviceId, channelId, CellExecutionStateEnum.ScriptRunning);

    public ExperimentExecution GetLaunched(Guid deviceId, Guid channelId)
    {
        var cell = GetLaunchedCell(deviceId, channelId);
        // The execution is found by searching again for the launched cell, so the cell lookup runs
        // twice.
        return cell == null ? null : Get(cell);
    }

    public ExperimentExecution GroupFinishedStateChanged(Guid experimentId, Guid cellGroupId, bool isFinished)
    {
        var group = Get(experimentId)?.CellGroups.SingleOrDefault(item => item.CellGroupId == cellGroupId);
        // Null also means no change: if the group already has the requested flag nothing is
        // written, so callers get an execution back only when the flag flipped.
        if (group == null || group.IsComplete == isFinished) return null;
        group.IsComplete = isFinished;
        return Get(experimentId);
    }

    public ExperimentExecution ChangeCellState(Guid experimentId, Guid cellGroupId, Guid experimentCellId, CellExecutionStateEnum state, bool isComplete)
    {
        var cell = GetCell(experimentId, cellGroupId, experimentCellId);
        if (cell == null) return null;
        cell.State = state;
        cell.IsComplete = isComplete;
        return Get(experimentId);
    }

    public ExperimentExecution ChangeScriptState(Guid experimentId, Guid cellGroupId, Guid experimentCellId, Guid scriptId, ScriptExecutionStatusEnum state)
    {
        var script = GetScript(experimentId, cellGroupId, experimentCellId, scriptId);
        if (script == null) return null;
        script.State = state;
        return Get(experimentId);
    }

    public ExperimentExecution AddMeasurementToScript(Guid experimentId, Guid cellGroupId, Guid experimentCellId, Guid scriptId, Measurement measurement)
    {
        var script = GetScript(experimentId, cellGroupId, experimentCellId, scriptId);
        if (script == null) return null;
        // The passed measurement is stamped with the script id before it is stored, so the call
        // mutates it.
        measurement.ScriptId = scriptId;
        script.Measurements.Add(measurement);
        return Get(experimentId);
    }

    public ExperimentExecution StopScriptOnMeasurement(Guid experimentId, Guid cellGroupId, Guid experimentCellId, Guid scriptId, Guid measurementId)
    {
        var measurement = GetScript(experimentId, cellGroupId, experimentCellId, scriptId)?.Measurements.SingleOrDefault(item => item.MeasurementId == measurementId);
        if (measurement == null) return null;
        // The measurement stays in the script's list; only IsRunning is cleared, which drops it
        // from GetLogMeasurementIdForChannel.
        measurement.IsRunning = false;
        return Get(experimentId);
    }

    /// <summary>
    /// SingleOrDefault throws if two groups or two cells in the path share an id; a missing step
    /// anywhere yields null.
    /// </summary>
    public Cell GetCell(Guid experimentId, Guid cellGroupId, Guid experimentCellId) =>
        Get(experimentId)?.CellGroups.SingleOrDefault(item => item.CellGroupId == cellGroupId)?.Cells.SingleOrDefault(item => item.ExperimentCellId == experimentCellId);

    /// <summary>
    /// By default only cells that are not complete match, and the first cell in the given state
    /// wins.
    /// </summary>
    public Cell GetCell(Guid deviceId, Guid channelId, CellExecutionStateEnum state, bool isComplete = false) =>
        GetCells(deviceId, channelId).FirstOrDefault(cell => cell.State == state && cell.IsComplete == isComplete);

    public IList<Cell> GetCell(Guid deviceId, Guid channelId) => GetCells(deviceId, channelId).ToList();

    public IEnumerable<Cell> GetCells(Guid deviceId, Guid channelId) =>
        GetAll().SelectMany(Cells).Where(cell => cell.DeviceId == deviceId && cell.ChannelId == channelId);

    /// <summary>
    /// A cell counts as launched while any of its scripts is preparing to start or has started.
    /// </summary>
    public Cell GetLaunchedCell(Guid deviceId, Guid channelId) =>
        GetCells(deviceId, channelId).FirstOrDefault(cell => cell.Scripts.Any(script => script.State is ScriptExecutionStatusEnum.PrepareForStart or ScriptExecutionStatusEnum.Started));

    /// <summary>
    /// The running log measurement of the cell that is not complete on this channel; Guid.Empty
    /// when the channel runs nothing.
    /// </summary>
    public Guid GetLogMeasurementIdForChannel(Guid channelId) =>
        GetAll().SelectMany(Cells).Where(cell => cell.ChannelId == channelId && !cell.IsComplete)
            .SelectMany(cell => cell.Scripts).SelectMany(script => script.Measurements)
            .LastOrDefault(measurement => measurement.IsLog && measurement.IsRunning)?.MeasurementId ?? Guid.Empty;

    private Script GetScript(Guid experimentId, Guid cellGroupId, Guid experimentCellId, Guid scriptId) =>
        GetCell(experimentId, cellGroupId, experimentCellId)?.Scripts.SingleOrDefault(item => item.ScriptId == scriptId);

    /// <summary>
    /// Flattens all cell groups of an execution into one cell sequence for the device and channel
    /// searches.
    /// </summary>
    private static IEnumerable<Cell> Cells(ExperimentExecution execution) => execution.CellGroups.SelectMany(group => group.Cells);
}
