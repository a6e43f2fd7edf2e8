/*
 * Checks a step's differential capacity together with its SI prefix. The prefix must be present.
 * The capacity is first converted to the base SI unit using that prefix, and the converted value
 * must then lie between -8 and 8.
 */
using SollaRix.Server.Contract;
using SollaRix.Server.Contract.Contexts.ExperimentContext.Aggregate.Composer;
using SollaRix.Server.Contract.Infrastructure.Commands;
using FluentValidation;

namespace SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.Composer.Aggregate.Validators.Step.Components;

public class ComposerStepDifferentialCapacity<T> : ValidatorBase<T> where T : IComposerStepDifferentialCapacity
{
    /// <summary>
    /// The range rule runs only when SiPrefix is not null, so SiPrefix.Value is never read for a
    /// missing prefix. A missing prefix therefore yields only the NotNull error.
    /// </summary>
    public ComposerStepDifferentialCapacity()
    {
        // SiPrefixEnum
        this.RuleFor(item => item.SiPrefix)
            .NotNull()
            .BuildWithError();

        // DifferentialCapacity
        this.RuleFor(item => SiPrefixExtentions.CalculateToBaseSiUnit(item.SiPrefix.Value, item.DifferentialCapacity))
            .InclusiveBetween(-8m, 8m)
            .WithMessage((_) => $"Value must be between {-8} and {8}")
            .When(item => item.SiPrefix != null)
            .BuildWithError();
    }
}
