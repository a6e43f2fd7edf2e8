/*
 * Event data for a change to how a composer step connects the electrodes within one cell group and
 * execution. It gives a step mode and one ElectrodeModeEnum value for each of electrode 1,
 * electrode 2 and electrode R.
 */
using System;
using SollaRix.Server.Contract.Contexts.ExperimentContext.Aggregate.ExperimentExecutionChannels;

namespace SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.ExperimentExecutionChannels.Events;

public class ConnectionMatrixChanged : Server.Contract.Infrastructure.EventBase
{
    public Guid CellGroupId { get; set; }
    public Guid ExperimentExecutionId { get; set; }
    public Guid ComposerId { get; set; }
    public ComposerStepModeEnum ComposerStepMode { get; set; }
    /// <summary>
    /// The three electrode properties are set independently, and nothing here ties one to another.
    /// </summary>
    public ElectrodeModeEnum Electrode1 { get; set; }
    public ElectrodeModeEnum Electrode2 { get; set; }
    public ElectrodeModeEnum ElectrodeR { get; set; }
}
