/*
 * Reusable rule set for IComposerId types; ComposerId must be non-null and must differ from new
 * Guid(), which is the same value as Guid.Empty, so an unset id fails.
 */
using System;
using FluentValidation;
using static SollaRix.Server.Contract.Extentions;
using SollaRix.Server.Contract.Infrastructure.Commands;

namespace SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.ExperimentExecutionChannels.Aggregate.Validators.Components
{
    public class ComposerId<T> : ValidatorBase<T> where T : IComposerId
    {
        public ComposerId()
        {
            this.RuleFor(item => item.ComposerId).NotNull().BuildWithError();
            this.RuleFor(item => item.ComposerId).NotEqual(new Guid()).BuildWithError();
        }
    }
}
