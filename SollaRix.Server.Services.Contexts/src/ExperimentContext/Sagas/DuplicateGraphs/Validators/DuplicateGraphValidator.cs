/*
 * Rules for DuplicateGraph, checked against the aggregate repository: the source graph must exist
 * and the target id must be set and unused, each reported through BuildWithError.
 */
using SollaRix.Server.Contract;
using SollaRix.Server.Contract.Infrastructure.Commands;
using SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.Graphs.Aggregate;
using SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.Graphs.Commands;
using FluentValidation;

namespace SollaRix.Server.Services.Contexts.ExperimentContext.Sagas.DuplicateGraphs.Validators
{
    public class DuplicateGraphValidator : CommandValidator<DuplicateGraph>
    {
        public DuplicateGraphValidator(IAggregateRepository repository)
        {
            // Fails when no GraphAggregate has the command's AggregateId.
            RuleFor(item => item.AggregateId)
                .MustAsync((item, _) =>
                           {
                               return repository.ExistsAsync<GraphAggregate>(item);
                           })
                .BuildWithError();

            RuleFor(item => item.DuplicateGraphId)
                .NotEmpty()
                .BuildWithError();

            // An unset target id fails this rule as well as NotEmpty, giving two validation
            // results.
            RuleFor(item => item.DuplicateGraphId)
                .NotEqual(default(Guid))
                .BuildWithError();

            // Fails when a GraphAggregate already exists under the target id, so the copy goes to
            // a fresh aggregate.
            RuleFor(item => item.DuplicateGraphId)
                .MustAsync(async (item, _) =>
                                 {
                                     return !await repository.ExistsAsync<GraphAggregate>(item).ConfigureAwait(false);
                                 })
                .BuildWithError();
        }
    }
}
