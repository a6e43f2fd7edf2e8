/*
 * Caps Description at 500 characters with code Name_1; FluentValidation's length check passes
 * null, so a missing description is valid.
 */
using SollaRix.Server.Contract.Infrastructure.Commands;
using FluentValidation;

namespace SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.Scripts.Aggregate.Validators.Components;

public class ScriptDescription<T> : ValidatorBase<T>
where T : IScriptDescription
{
    public ScriptDescription() => RuleFor(item => ((IScriptDescription)item).Description).MaximumLength(500).WithErrorCode($"{Name}_1");
}
