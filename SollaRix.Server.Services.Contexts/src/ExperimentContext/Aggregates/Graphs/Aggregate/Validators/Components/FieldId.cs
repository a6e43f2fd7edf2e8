/*
 * Reusable rules for IFieldId: both the field id and its field list id must be non-empty Guids,
 * and the field list must exist in the repository. The repository comes in through the
 * constructor, so this component needs one, unlike the id components built with new().
 */
using static SollaRix.Server.Contract.Extentions;
using SollaRix.Server.Contract.Infrastructure.Commands;
using SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.FieldLists.Aggregate;
using FluentValidation;

namespace SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.Graphs.Aggregate.Validators.Components
{
    public class FieldId<T> : ValidatorBase<T> where T : IFieldId
    {
        public FieldId(IAggregateRepository repository)
        {
            RuleFor(p => p.FieldId)
                    .NotNull()
                    .BuildWithError(NotNullErrorCodeMap());

            RuleFor(p => p.FieldId)
                    .NotEqual(default(Guid))
                    .BuildWithError(IsNullOrEmptyErrorCodeMap());

            RuleFor(p => p.FieldListId)
                    .NotNull()
                    .BuildWithError(NotNullErrorCodeMap());

            RuleFor(p => p.FieldListId)
                    .NotEqual(default(Guid))
                    .BuildWithError(IsNullOrEmptyErrorCodeMap());
              
            // Asynchronous lookup against the repository, with no BuildWithError call, so it uses
            // the library's default message. It checks only that the field list exists, not the
            // field itself.
            RuleFor(p => p.FieldListId)
                    .MustAsync(async (fieldListId, _) => await repository.ExistsAsync<FieldListAggregate>(fieldListId));
        }
    }
}
