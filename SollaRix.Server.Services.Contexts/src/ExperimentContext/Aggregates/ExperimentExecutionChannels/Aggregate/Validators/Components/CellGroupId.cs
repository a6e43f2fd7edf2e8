/*
 * Reusable rule set for ICellGroupId types: NotEmpty fails when CellGroupId is null or equals its
 * type's default value, such as Guid.Empty for a Guid.
 */
using FluentValidation;
using static SollaRix.Server.Contract.Extentions;
using SollaRix.Server.Contract.Infrastructure.Commands;

namespace SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.ExperimentExecutionChannels.Aggregate.Validators.Components
{
    public class CellGroupId<T> : ValidatorBase<T> where T : ICellGroupId
    {
        public CellGroupId()
        {
            this.RuleFor(item => item.CellGroupId).NotEmpty().BuildWithError();
        }
    }
}
