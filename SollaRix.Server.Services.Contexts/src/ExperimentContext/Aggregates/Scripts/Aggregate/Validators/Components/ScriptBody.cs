/*
 * Requires Body to be non-null (code Name_1) and to pass FluentValidation's NotEmpty (code
 * Name_2), which also rejects default values and whitespace-only strings.
 */
using SollaRix.Server.Contract.Infrastructure.Commands;
using FluentValidation;

namespace SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.Scripts.Aggregate.Validators.Components;

public class ScriptBody<T> : CommandValidator<T> where T : IScriptBody
{
    public ScriptBody()
    {
        RuleFor(item => ((IScriptBody)item).Body).NotNull().WithErrorCode($"{Name}_1");
        RuleFor(item => ((IScriptBody)item).Body).NotEmpty().WithErrorCode($"{Name}_2");
    }
}
