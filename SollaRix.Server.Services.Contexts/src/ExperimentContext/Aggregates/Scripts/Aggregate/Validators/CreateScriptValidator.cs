/*
 * Validates CreateScript by rejecting an AggregateId that already has a ScriptAggregate, then adds
 * the description and name component rules through Include.
 */
using SollaRix.Server.Contract.Infrastructure.Commands;
using SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.Scripts.Aggregate.Validators.Components;
using SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.Scripts.Commands;
using FluentValidation;

namespace SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.Scripts.Aggregate.Validators;

public class CreateScriptValidator : CommandValidator<CreateScript>
{
    public CreateScriptValidator(IAggregateRepository repository)
    {
        // Asks the repository asynchronously whether the aggregate exists; if it does, the rule
        // fails with code AlreadyExists and a message that quotes the id.
        RuleFor(item => item.AggregateId).MustAsync(async (aggregateId, _) => !await repository.ExistsAsync<ScriptAggregate>(aggregateId).ConfigureAwait(false))
           .WithErrorCode("AlreadyExists").WithMessage((_, aggregateId) => $"ScriptId {aggregateId} already exists");
        Include(new ScriptDescription<CreateScript>());
        Include(new ScriptName<CreateScript>());
    }
}
