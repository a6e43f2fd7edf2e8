/*
 * Reusable rule for any IName command requiring a non-empty Name. NotEmpty also rejects null and
 * whitespace-only strings.
 */
using SollaRix.Server.Contract;
using SollaRix.Server.Contract.Infrastructure.Commands;
using FluentValidation;

namespace SollaRix.Server.Services.Contexts.SystemContext.Aggregates.Imports.Aggregate.Validators.Components;
public class Name<T> : ValidatorBase<T>
    where T : IName
{
    public Name()
    {
        RuleFor(item => ((IName)item).Name)
            .NotEmpty()
            .BuildWithError();
    }
}
