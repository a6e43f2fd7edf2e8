/*
 * Validator for the first electrode weight of an IElectrode1Weight model; the constructor declares
 * no rules, so it adds no checks of its own.
 */
using SollaRix.Server.Contract.Contexts.ExperimentContext.Aggregate.TestCells;
using SollaRix.Server.Contract.Infrastructure.Commands;

namespace SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.TestCells.Aggregate.Validators.TestCellInExperiment.Components
{
    public class Electrode1Weight<T> : ValidatorBase<T>
        where T : IElectrode1Weight
    {
        public Electrode1Weight()
        {
        }
    }
}
