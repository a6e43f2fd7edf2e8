/*
 * Name must be non-null (Name_1), non-empty (Name_2) and 2 to 255 characters long (Name_3); a
 * one-letter name such as "a" fails only Name_3.
 */
using SollaRix.Server.Contract.Infrastructure.Commands;
using FluentValidation;

namespace SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.Scripts.Aggregate.Validators.Components;

public class ScriptName<T> : ValidatorBase<T>
where T : IScriptName
{
    public ScriptName()
    {
        RuleFor(item => ((IScriptName)item).Name).NotNull().WithErrorCode($"{Name}_1");
        RuleFor(item => ((IScriptName)item).Name).NotEmpty().WithErrorCode($"{Name}_2");
        RuleFor(item => ((IScriptName)item).Name).Length(2, 255).WithErrorCode($"{Name}_3");
    }
}
