/*
 * Validates that NewScriptId is set, is not Guid.Empty, and is not used by any script read model,
 * with error codes Name_1 to Name_3.
 */
using SollaRix.Server.Contract.Infrastructure.Commands;
using SollaRix.Server.Contract.Infrastructure.Queries;
using FluentValidation;

namespace SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.Scripts.Aggregate.Validators.Components;

public class NewScriptId<T> : ValidatorBase<T> where T : INewScriptId
{
    public NewScriptId(IReadModelReader<Contract.Contexts.ExperimentContext.Queries.Scripts.Script> reader)
    {
        RuleFor(item => ((INewScriptId)item).NewScriptId).NotNull().WithErrorCode($"{Name}_1");
        RuleFor(item => ((INewScriptId)item).NewScriptId).NotEqual(Guid.Empty).WithErrorCode($"{Name}_2");
        // Reads every script model through reader.Get() on each check; it passes when no model's
        // ResponseId equals the new id, including when there are no models.
        RuleFor(item => ((INewScriptId)item).NewScriptId)
            .Must(item => reader.Get().All(model => model.ResponseId != item)).WithErrorCode($"{Name}_3");
    }
}
