/*
 * Reusable rule set for any command exposing ICellGroupId. Other validators pull it in with
 * Include, and it requires a cell group id that is present and not Guid.Empty.
 */
using System;
using SollaRix.Server.Contract;
using SollaRix.Server.Contract.Infrastructure.Commands;
using FluentValidation;

namespace SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.ExperimentExecutions.Aggregate.Validators.Components
{
    public class CellGroupId<T> : ValidatorBase<T> where T : ICellGroupId
    {
        public CellGroupId()
        {
            RuleFor(item => item.CellGroupId).NotNull().BuildWithError();
            // NotEqual(Guid.Empty) rejects an all-zero id.
            RuleFor(item => item.CellGroupId).NotEqual(Guid.Empty).BuildWithError();
        }
    }
}
