/*
 * One rule: ScriptComposerId must pass FluentValidation's NotEmpty, which rejects null and default
 * values such as Guid.Empty, with the error from BuildWithError.
 */
using SollaRix.Server.Contract;
using SollaRix.Server.Contract.Infrastructure.Commands;
using FluentValidation;

namespace SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.Scripts.Aggregate.Validators.Components;

public class ScriptComposerId<T> : ValidatorBase<T> where T : IScriptComposerId
{
    public ScriptComposerId() => RuleFor(item => ((IScriptComposerId)item).ScriptComposerId).NotEmpty().BuildWithError();
}
