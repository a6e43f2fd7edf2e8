/*
 * Contract for a store of ExperimentExecution objects that callers reach in two ways. One key is
 * the chain of experiment, cell group, experiment cell and script Guids; the other is a device and
 * channel Guid pair. Calls that change state return an ExperimentExecution, such as adding a
 * measurement, stopping a script or changing cell and script state. FieldListCache exposes a
 * ConcurrentDictionary keyed by Guid that callers can read and replace.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Threading.Tasks;
using SollaRix.Server.Contract.Contexts.ExperimentContext.Aggregate.ExperimentExecutionChannels;

namespace SollaRix.Server.Services.Contexts.ExperimentContext.Sagas.ExperimentExecutions;

public interface IExperimentExecutionCache
{
    IEnumerable<ExperimentExecution> GetAll();
    ExperimentExecution AddExperiment(ExperimentExecution experiment);
    /// <summary>
    /// Scripts are reached through the four-Guid path of experiment, cell group, experiment cell
    /// and script. The same path addresses StopScriptOnMeasurement and ChangeScriptState.
    /// </summary>
    ExperimentExecution AddMeasurementToScript(Guid experimentId, Guid cellGroupId, Guid experimentCellId, Guid scriptId, Measurement measurement);
    ExperimentExecution StopScriptOnMeasurement(Guid experimentId, Guid cellGroupId, Guid experimentCellId, Guid scriptId, Guid measurementId);
    ExperimentExecution RemoveExperiment(Guid experimentId);
    ExperimentExecution GroupFinishedStateChanged(Guid experimentId, Guid cellGroupId, bool isFinished);

    
    ExperimentExecution ChangeCellState(Guid experimentId, Guid cellGroupId, Guid experimentCellId, CellExecutionStateEnum state, bool isComplete);
    Cell GetCell(Guid experimentId, Guid cellGroupId, Guid experimentCellId);
    /// <summary>
    /// The GetCell overloads differ by key. The three-Guid form finds a cell by its place in an
    /// experiment. This form filters a device channel by state, with isComplete defaulting to
    /// false. The two-Guid form returns a list.
    /// </summary>
    Cell GetCell(Guid deviceId, Guid channelId, CellExecutionStateEnum state, bool isComplete = false);
    IList<Cell> GetCell(Guid deviceId, Guid channelId);
    Cell GetLaunchedCell(Guid deviceId, Guid channelId);
    IEnumerable<Cell> GetCells(Guid deviceId, Guid channelId);
    
    ExperimentExecution ChangeScriptState(Guid experimentId, Guid cellGroupId, Guid experimentCellId, Guid scriptId, ScriptExecutionStatusEnum state);
    
    Task<ExperimentExecution> GetOrWaitAsync(Guid deviceId, Guid channelId, CellExecutionStateEnum state);
    ExperimentExecution Get(Guid deviceId, Guid channelId, CellExecutionStateEnum state);
    ExperimentExecution Get(Cell cell);

    ExperimentExecution GetRunning(Guid deviceId, Guid channelId);
    ExperimentExecution GetLaunched(Guid deviceId, Guid channelId);
    
    ConcurrentDictionary<Guid, ExperimentFieldList> FieldListCache { get; set; }
    
    ExperimentExecution Get(Guid experimentExecutionId);
    Guid GetLogMeasurementIdForChannel(Guid channelId);
}
