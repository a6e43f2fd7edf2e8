/*
 * Event data captured when a test cell starts an experiment run, holding a full snapshot in one
 * event. It contains the build number and cell build id, all seven part materials, both electrode
 * weights and the electrolyte volume, the capabilities and the state value. It also has names and
 * ids for the experiment, cell group, test cell and experiment cell, and the device and channel
 * the cell sits in. Unlike the composition and creation events it implements no interfaces, so
 * code typed on ITestCellMaterials or IElectrolyteVolume cannot take it.
 */
using System;
using System.Collections.Generic;
using SollaRix.Server.Contract.Connections.Query.TestCellInterface.Capabilities;
using SollaRix.Server.Contract.Contexts.ExperimentContext.Aggregate.TestCells;
using SollaRix.Server.Contract.Infrastructure;
using SollaRix.Server.Contract.Notification.SignalR.TestCells;

namespace SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.TestCells.Events.TestCellInExperiment;

public class TestCellExperimentStarted : EventBase
{
    /// <summary>
    /// BuildNumber is an integer counter kept apart from the CellBuildId guid.
    /// </summary>
    public int BuildNumber { get; set; }
    public bool IsReusableCell { get; set; }
    public Guid CellBuildId { get; set; }
    public ICellsMaterial Electrode1Material        { get; set; }
    public ICellsMaterial Electrode2Material        { get; set; }
    public ICellsMaterial ElectrolyteMaterial       { get; set; }
    public ICellsMaterial InsulationSleeveMaterial  { get; set; }
    public ICellsMaterial LowerPlungerMaterial      { get; set; }
    public ICellsMaterial SealingRingMaterial       { get; set; }
    public ICellsMaterial UpperPlungerMaterial      { get; set; }
    public decimal        Electrode1Weight       { get; set; }
    public decimal        Electrode2Weight       { get; set; }
    public decimal        ElectrolyteVolume      { get; set; }

    public IList<ITestCellCapability> Capabilities { get; set; }
    public TestCellStateEnum          TestCellStateEnum { get; set; }
    public string ExperimentName { get; set; }
    public string CellGroupName  { get; set; }
    public string CellTag        { get; set; }
    public Guid   CellGroupId    { get; set; }
    public Guid   ExperimentId   { get; set; }
    /// <summary>
    /// TestCellId and ExperimentCellId are distinct guids, and both are carried.
    /// </summary>
    public Guid   TestCellId     { get; set; }
    public Guid   ExperimentCellId { get; set; }
    public Guid                       DeviceId           { get; set; }
    public Guid                       ChannelId          { get; set; }
    public string                     DeviceName         { get; set; }
    public string                     ChannelName        { get; set; }
    public bool                       HasPatButton       { get; set; }
    public string                     Hash               { get; set; }
}
