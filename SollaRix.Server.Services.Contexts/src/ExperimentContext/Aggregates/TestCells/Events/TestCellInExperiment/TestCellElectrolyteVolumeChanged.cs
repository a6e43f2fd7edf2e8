/*
 * Event data with only the new electrolyte volume, exposed through IElectrolyteVolume like the
 * composition and creation events.
 */
using SollaRix.Server.Contract.Contexts.ExperimentContext.Aggregate.TestCells;
using SollaRix.Server.Contract.Infrastructure;

namespace SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.TestCells.Events.TestCellInExperiment;

public class TestCellElectrolyteVolumeChanged : EventBase, IElectrolyteVolume
{
    public decimal ElectrolyteVolume { get; set; }
}
