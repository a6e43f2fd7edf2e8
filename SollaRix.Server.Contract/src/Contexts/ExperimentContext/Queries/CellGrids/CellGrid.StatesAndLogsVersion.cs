using SollaRix.Server.Contract.Contexts.DeviceContext.Queries.Devices.Components;
using SollaRix.Server.Contract.Contexts.ExperimentContext.Aggregate.CellsGroups;
using SollaRix.Server.Contract.Contexts.ExperimentContext.Aggregate.ExperimentExecutionChannels;
using SollaRix.Server.Contract.Contexts.ExperimentContext.Saga.StreamLogExecutions;
using SollaRix.Server.Contract.Notification.SignalR;
using System;
using System.Collections.Generic;

namespace SollaRix.Server.Contract.Contexts.ExperimentContext.Queries.CellGrids;

/// <summary>
/// One live grid tile joining a channel, its cell, states and the latest log entries.
/// </summary>
public class CellGrid
{
    public Guid DeviceId { get; set; }

    public Guid ChannelId { get; set; }

    public Guid CellGroupId { get; set; }

    public Guid ExperimentCellId { get; set; }

    public string DeviceName { get; set; }

    public string ChannelName { get; set; }

    public string CellGroupName { get; set; }
    public string CellTag { get; set; }

    /// <summary>
    ///     The property used to display the Pat button state
    /// </summary>
    public PatButtonStateEnum? PatButtonState { get; set; }

    /// <summary>
    ///     This property is used to display the CellGroup state
    /// </summary>
    public ExperimentCellStateEnum ExperimentCellState { get; set; }

    /// <summary>
    ///     This property is used to display the ExperimentCellRunningScriptState state
    /// </summary>
    public CellRunningStateEnum ExperimentCellRunningState { get; set; }

    /// <summary>
    ///     This property is used to display the CellExecutionState state
    /// </summary>
    public CellExecutionStateEnum ExperimentCellExecutionState { get; set; }

    public CellGridCellData CellGridCellData { get; set; }
    public CellGridData CellGridData { get; set; }

    /// <summary>
    /// The latest error entry is kept apart from the latest entry of any severity.
    /// </summary>
    public ControllerLogData LastLogDataError { get; set; }
    public ControllerLogData LastLogData { get; set; }

    /// <summary>
    /// Starts empty so the channel log can be appended to at once.
    /// </summary>
    public List<ControllerLogData> ChannelLogControllerLogData { get; set; } = new();
}
