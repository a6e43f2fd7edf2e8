/*
 * Event data for assigning a test cell to a device channel within an experiment cell, with ids and
 * display names for both device and channel. AutoAssigned is a separate flag carried with the
 * assignment.
 */
using System;
using SollaRix.Server.Contract.Infrastructure;

namespace SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.TestCells.Events.TestCellInExperiment;

public class TestCellAssigned : EventBase
{
    public Guid   ExperimentId      { get; set; }
    public Guid   CellGroupId       { get; set; }
    public Guid   ExperimentCellId  { get; set; }
    public Guid   DeviceId          { get; set; }
    public Guid   ChannelId         { get; set; }
    public string DeviceName        { get; set; }
    public string ChannelName       { get; set; }
    public bool   AutoAssigned      { get; set; }
}
