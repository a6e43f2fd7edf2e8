/*
 * First electrode weight as a decimal for events; extends no base interface.
 */
namespace SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.TestCells.Events.TestCellInExperiment;

public interface IElectrode1Weight
{
    decimal Electrode1Weight { get; set; }
}
