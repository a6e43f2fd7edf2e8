/*
 * Checks that a cells composition names a material by a non-empty Guid and has a name, with each
 * condition declared as its own rule.
 */
namespace SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.ExperimentDefinitions.Aggregate.Validators.Components.Composition;
using static SollaRix.Server.Contract.Extentions;
using SollaRix.Server.Contract.Infrastructure.Commands;
using FluentValidation;

public class Composition<T> : ValidatorBase<T>
    where T : ICellsComposition
{
    /// <summary>
    /// Initializes a new instance of the <see cref="Composition{T}"/> class.
    /// </summary>
    public Composition()
    {
        RuleFor(item => item.MaterialId)
            .NotNull().BuildWithError();

        RuleFor(item => item.MaterialId)
            .NotEqual(Guid.Empty).BuildWithError();

        RuleFor(item => item.Name)
            .NotNull().BuildWithError();

        // NotEmpty also rejects empty and whitespace-only strings, so a null name fails both this
        // rule and the NotNull rule above.
        RuleFor(item => item.Name)
            .NotEmpty().BuildWithError();
    }
}
