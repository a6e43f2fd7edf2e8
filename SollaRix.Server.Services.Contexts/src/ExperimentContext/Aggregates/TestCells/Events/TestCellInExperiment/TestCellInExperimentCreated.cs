/*
 * Event data for creating a test cell inside an experiment and cell group. It carries the tag,
 * type name, names and ids, state value and state machine, capabilities, both electrode weights,
 * the electrolyte volume and the seven part materials. It implements seven interfaces, so code
 * typed on ICellTag, IExperimentId, ICellGroupId, the weight and volume interfaces or
 * ITestCellMaterials reads it the same way as the smaller events that share them.
 */
using System;
using System.Collections.Generic;
using SollaRix.Server.Contract.Connections.Query.TestCellInterface.Capabilities;
using SollaRix.Server.Contract.Contexts.ExperimentContext.Aggregate.TestCells;
using SollaRix.Server.Contract.Infrastructure;
using SollaRix.Server.Contract.Notification.SignalR.TestCells;
using SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.TestCells.Aggregate.StateMachine;

namespace SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.TestCells.Events.TestCellInExperiment;

public class TestCellInExperimentCreated : EventBase, ICellTag, IExperimentId, ICellGroupId, IElectrode1Weight, IElectrode2Weight, IElectrolyteVolume, ITestCellMaterials
{
    public string CellTag        { get; set; }
    public string TypeName       { get; set; }
    public Guid   ExperimentId   { get; set; }
    public Guid   CellGroupId    { get; set; }
    public string ExperimentName { get; set; }
    public string CellGroupName  { get; set; }
    /// <summary>
    /// ExperimentCellId is present, but IExperimentCellId is not implemented here, so handlers
    /// typed on that interface do not receive this value.
    /// </summary>
    public Guid   ExperimentCellId { get; set; }
    public TestCellStateEnum            TestCellStateEnum      { get; set; }
    public IList<ITestCellCapability>   Capabilities           { get; set; }
    /// <summary>
    /// Carries the state machine object along with the enum state, as TestCellCreated does.
    /// </summary>
    public ITestCellStateMachine        TestCellStateMachine   { get; set; }
    public decimal        Electrode1Weight             { get; set; }
    public decimal        Electrode2Weight             { get; set; }
    public decimal        ElectrolyteVolume            { get; set; }
    public ICellsMaterial Electrode1Material           { get; set; }
    public ICellsMaterial Electrode2Material           { get; set; }
    public ICellsMaterial ElectrolyteMaterial          { get; set; }
    public ICellsMaterial InsulationSleeveMaterial     { get; set; }
    public ICellsMaterial LowerPlungerMaterial         { get; set; }
    public ICellsMaterial SealingRingMaterial          { get; set; }
    public ICellsMaterial UpperPlungerMaterial         { get; set; }
}
