/*
 * Reusable rule set for any command exposing IExperimentCellId. The abort, percentage and
 * cell-state validators include it, and it requires a cell id that is not Guid.Empty.
 */
using System;
using SollaRix.Server.Contract;
using SollaRix.Server.Contract.Infrastructure.Commands;
using FluentValidation;

namespace SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.ExperimentExecutions.Aggregate.Validators.Components
{
    public class ExperimentCellId<T> : ValidatorBase<T> where T : IExperimentCellId
    {
        public ExperimentCellId()
        {
            RuleFor(item => item.ExperimentCellId).NotNull().BuildWithError();
            // NotEqual(Guid.Empty) rejects an all-zero id.
            RuleFor(item => item.ExperimentCellId).NotEqual(Guid.Empty).BuildWithError();
        }
    }
}
