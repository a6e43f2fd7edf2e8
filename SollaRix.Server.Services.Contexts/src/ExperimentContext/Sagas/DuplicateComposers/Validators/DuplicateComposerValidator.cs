/*
 * Validation rules for DuplicateComposer: the source composer must already exist, and the target
 * id must be non-empty and not yet used by any composer. Each rule is finished with
 * BuildWithError.
 */
using SollaRix.Server.Contract;
using SollaRix.Server.Contract.Infrastructure.Commands;
using SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.Composer.Aggregate;
using FluentValidation;

namespace SollaRix.Server.Services.Contexts.ExperimentContext.Sagas.DuplicateComposers.Validators
{
  public class DuplicateComposerValidator : CommandValidator<DuplicateComposer>
  {
    public DuplicateComposerValidator(IAggregateRepository repository)
    {
      // The existence check runs asynchronously against the repository's composer streams.
      RuleFor(item => item.AggregateId)
        .MustAsync(((item, _) => repository.ExistsAsync<ComposerAggregate>(item)))
        .BuildWithError();

      RuleFor(item => item.DuplicateComposerId)
        .NotEmpty()
        .BuildWithError();
      
      RuleFor(item => item.DuplicateComposerId)
        .NotEqual(default(System.Guid))
        .BuildWithError();
      
      // Rejects target ids that already have a composer, so the copy is never written onto an
      // existing stream.
      RuleFor(item => item.DuplicateComposerId)
        .MustAsync(async (item, _) => !await repository.ExistsAsync<ComposerAggregate>(item).ConfigureAwait(false))
        .BuildWithError();
    }
  }
}
