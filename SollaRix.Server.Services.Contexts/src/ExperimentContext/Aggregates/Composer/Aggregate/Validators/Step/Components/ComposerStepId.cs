/*
 * Requires a step's ComposerStepId to be set and non-empty. The codes are the validator's Name
 * with "_1" for a missing value and "_2" for Guid.Empty, both at Error severity.
 */
using System;
using SollaRix.Server.Contract;
using SollaRix.Server.Contract.Contexts.ExperimentContext.Aggregate.Composer;
using SollaRix.Server.Contract.Infrastructure.Commands;
using FluentValidation;

namespace SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.Composer.Aggregate.Validators.Step.Components;

public class ComposerStepId<T> : ValidatorBase<T> where T : IComposerStepId
{
    /// <summary>
    /// Guid.Empty passes NotNull, so an empty id is reported only under the "_2" code.
    /// </summary>
    public ComposerStepId()
    {
        // ComposerStepId
        this.RuleFor(item => item.ComposerStepId)
            .NotNull()
            .WithErrorCode($"{this.Name}_1")
            .WithSeverity(Severity.Error);

        // ComposerStepId
        this.RuleFor(item => item.ComposerStepId)
            .NotEqual(Guid.Empty)
            .WithErrorCode($"{this.Name}_2")
            .WithSeverity(Severity.Error);
    }
}
