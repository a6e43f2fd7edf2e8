/*
 * Requires a step's ElectrodeModesToSet to be non-null, reporting an Error-severity failure whose
 * code is the validator's Name with "_1" appended.
 */
using SollaRix.Server.Contract;
using SollaRix.Server.Contract.Contexts.ExperimentContext.Aggregate.Composer;
using SollaRix.Server.Contract.Infrastructure.Commands;
using FluentValidation;

namespace SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.Composer.Aggregate.Validators.Step.Components;

public class ComposerStepElectrodeModesToSet<T> : ValidatorBase<T> where T : IComposerStepElectrodeModesToSet
{
    /// <summary>
    /// Severity and error code are set directly here rather than through BuildWithError.
    /// </summary>
    public ComposerStepElectrodeModesToSet()
    {
        // ElectrodeModeEnum
        this.RuleFor(item => item.ElectrodeModesToSet)
             .NotNull()
             .WithErrorCode($"{this.Name}_1")
             .WithSeverity(Severity.Error);
    }
}
