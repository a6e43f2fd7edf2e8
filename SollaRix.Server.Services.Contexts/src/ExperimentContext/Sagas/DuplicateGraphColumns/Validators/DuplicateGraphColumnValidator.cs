/*
 * FluentValidation rules for DuplicateGraphColumn, checked against the aggregate repository: the
 * source column must exist, and the target id must be set and not yet taken. Each failure carries
 * an error code and a message naming the offending id.
 */
using SollaRix.Server.Contract;
using SollaRix.Server.Contract.Infrastructure.Commands;
using SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.GraphColums.Aggregate;
using SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.Graphs.Aggregate;
using SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.Graphs.Commands;
using FluentValidation;

namespace SollaRix.Server.Services.Contexts.ExperimentContext.Sagas.DuplicateGraphColumns.Validators
{
    public class DuplicateGraphColumnValidator : CommandValidator<DuplicateGraphColumn>
    {
        public DuplicateGraphColumnValidator(IAggregateRepository repository)
        {
            // Fails with DoesNotExist when no GraphColumnAggregate has the command's AggregateId.
            RuleFor(item => item.AggregateId)
                .MustAsync((item, _) =>
                           {
                               return repository.ExistsAsync<GraphColumnAggregate>(item);
                           })
                .WithErrorCode("DoesNotExist")
                .WithMessage((_, aggregateId) => $"GraphColumnId {aggregateId} does not exist");

            // The target id must be set; a default Guid fails with code Empty.
            RuleFor(item => item.DuplicateGraphColumnId)
                .NotEmpty()
                .WithErrorCode("Empty")
                .WithMessage($"{nameof(DuplicateGraphColumn.DuplicateGraphColumnId)} is empty");

            // Fails with AlreadyExists when a GraphColumnAggregate already has the target id,
            // keeping the copy off an existing column.
            RuleFor(item => item.DuplicateGraphColumnId)
                .MustAsync(async (item, _) =>
                                 {
                                     return !await repository.ExistsAsync<GraphColumnAggregate>(item)
                                         .ConfigureAwait(false);
                                 })
                .WithErrorCode("AlreadyExists")
                .WithMessage((_, duplicateGraphColumnId) => $"{nameof(DuplicateGraphColumn.DuplicateGraphColumnId)} {duplicateGraphColumnId} already exists");
        }
    }
}
