/*
 * Validator for the second electrode weight of an IElectrode2Weight model; the constructor
 * declares no rules, so it adds no checks of its own.
 */
using SollaRix.Server.Contract.Contexts.ExperimentContext.Aggregate.TestCells;
using SollaRix.Server.Contract.Infrastructure.Commands;

namespace SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.TestCells.Aggregate.Validators.TestCellInExperiment.Components
{
    public class Electrode2Weight<T> : ValidatorBase<T>
        where T : IElectrode2Weight
    {
        public Electrode2Weight()
        {
        }
    }
}
