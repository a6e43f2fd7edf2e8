/*
 * Electrolyte volume as a decimal for events; extends no base interface.
 */
namespace SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.TestCells.Events.TestCellInExperiment;

public interface IElectrolyteVolume
{
    decimal ElectrolyteVolume { get; set; }
}
