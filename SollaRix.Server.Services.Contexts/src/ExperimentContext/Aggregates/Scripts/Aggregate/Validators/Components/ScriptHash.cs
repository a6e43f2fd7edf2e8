/*
 * Requires Hash to pass NotNull and NotEmpty as two separate rules, each with its error from
 * BuildWithError; null fails both, an empty value only the second.
 */
using SollaRix.Server.Contract;
using SollaRix.Server.Contract.Infrastructure.Commands;
using FluentValidation;

namespace SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.Scripts.Aggregate.Validators.Components;

public class ScriptHash<T> : CommandValidator<T>
where T : IScriptHash
{
    public ScriptHash()
    {
        RuleFor(item => ((IScriptHash)item).Hash).NotNull().BuildWithError();
        RuleFor(item => ((IScriptHash)item).Hash).NotEmpty().BuildWithError();
    }
}
