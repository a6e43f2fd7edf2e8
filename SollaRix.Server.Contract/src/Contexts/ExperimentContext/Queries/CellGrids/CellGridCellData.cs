/*
 * Carries one cell's latest readings for the cell grid: the channel, experiment, cell group and
 * experiment cell it belongs to, its CellStateEnum, cell tag, measured temperature and temperature
 * setpoint, and the DateTimeOffset the values refer to. It has no logic of its own; CellGrid holds
 * one instance in its CellGridCellData property.
 */
using SollaRix.Server.Contract.Contexts.ExperimentContext.Aggregate.CellsGroups;
using SollaRix.Server.Contract.Contexts.ExperimentContext.Aggregate.ExperimentExecutionChannels;
using SollaRix.Server.Contract.Notification.SignalR;
using System;

namespace SollaRix.Server.Contract.Contexts.ExperimentContext.Queries.CellGrids;

public class CellGridCellData
{
    public Guid ChannelId { get; set; }

    public Guid ExperimentId { get; set; }

    public Guid CellGroupId { get; set; }

    /// <summary>
    ///     This property is used to display the TestCellState state
    /// </summary>
    public CellStateEnum CellStateEnum { get; set; }

    public Guid ExperimentCellId { get; set; }
    public string CellTag { get; set; }
    public double CellTemperature { get; set; }
    public double CellTemperatureSetpoint { get; set; }
    public DateTimeOffset TimeStamp { get; set; }
}
