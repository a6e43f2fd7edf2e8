/*
 * Checks a DuplicateScript command against the aggregate repository: the source script must exist,
 * and the new id must be non-empty and not already held by a script aggregate.
 */
using FluentValidation;
namespace SollaRix.Server.Services.Contexts.ExperimentContext.Sagas.DuplicateScripts.Validators
{
    using SollaRix.Server.Contract.Infrastructure.Commands;
    using SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.Scripts.Aggregate;

    public class DuplicateScriptValidator : CommandValidator<DuplicateScript>
    {
        public DuplicateScriptValidator(IAggregateRepository repository)
        {
            // Passes only when a ScriptAggregate with the source id exists; the message embeds the
            // rejected id.
            this.RuleFor(item => item.AggregateId)
                .MustAsync((item, _) => repository.ExistsAsync<ScriptAggregate>(item))
                .WithErrorCode("DoesNotExist")
                .WithMessage((_, aggregateId) => $"ScriptId {aggregateId} does not exist");
            this.RuleFor(item => item.DuplicateScriptId)
                .NotEmpty()
                .WithErrorCode("Empty")
                .WithMessage($"{nameof(DuplicateScript.DuplicateScriptId)} is empty");
            // Negates the existence check, so the duplicate's id must not already belong to any
            // ScriptAggregate.
            this.RuleFor(item => item.DuplicateScriptId)
                .MustAsync(async (item, _) => !await repository.ExistsAsync<ScriptAggregate>(item).ConfigureAwait(false))
                .WithErrorCode("AlreadyExists")
                .WithMessage((_, duplicateScriptId) => $"{nameof(DuplicateScript.DuplicateScriptId)} {duplicateScriptId} already exists");
        }
    }
}
