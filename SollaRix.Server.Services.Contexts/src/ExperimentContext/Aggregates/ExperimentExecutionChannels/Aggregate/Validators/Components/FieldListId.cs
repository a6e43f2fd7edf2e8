/*
 * Reusable rule set for IFieldListId types requiring FieldListId to be non-null and not
 * Guid.Empty; unlike the sibling components, these rules are not passed through BuildWithError.
 */
using System;
using FluentValidation;
using static SollaRix.Server.Contract.Extentions;
using SollaRix.Server.Contract.Infrastructure.Commands;

namespace SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.ExperimentExecutionChannels.Aggregate.Validators.Components
{
    public class FieldListId<T> : ValidatorBase<T> where T : IFieldListId
    {
        public FieldListId()
        {
            this.RuleFor(item => item.FieldListId).NotNull();
            this.RuleFor(item => item.FieldListId).NotEqual(Guid.Empty);
        }
    }
}
