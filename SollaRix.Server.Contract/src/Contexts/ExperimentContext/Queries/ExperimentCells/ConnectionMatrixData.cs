/*
 * Holds the composer step mode together with the modes of Electrode1, Electrode2 and ElectrodeR,
 * as a plain settable data holder.
 */
using SollaRix.Server.Contract.Contexts.ExperimentContext.Aggregate.ExperimentExecutionChannels;

namespace SollaRix.Server.Contract.Contexts.ExperimentContext.Queries.ExperimentCells;

public class ConnectionMatrixData
{
   public ComposerStepModeEnum ComposerStepMode { get; set; }
   public ElectrodeModeEnum Electrode1 { get; set; }
   public ElectrodeModeEnum Electrode2 { get; set; }
   public ElectrodeModeEnum ElectrodeR { get; set; }
}
