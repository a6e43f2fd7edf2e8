/*
 * Requires that a command's experiment identifier is present and not the empty Guid, as a rule set
 * that command validators can include.
 */
using static SollaRix.Server.Contract.Extentions;
using SollaRix.Server.Contract.Infrastructure.Commands;
using FluentValidation;
using System;

namespace SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.ExperimentDefinitions.Aggregate.Validators.Components.Experiment
{
    public class ExperimentId<T> : ValidatorBase<T>
        where T : IExperimentId    
    {
        public ExperimentId() : base()
        {
            // The two rules are checked separately, so a null value fails only this one: null is
            // not equal to Guid.Empty, so the next rule passes.
            RuleFor(item => item.ExperimentId).NotNull().BuildWithError();
            RuleFor(item => item.ExperimentId).NotEqual(Guid.Empty).BuildWithError();
        }
    }

}
