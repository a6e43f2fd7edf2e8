/*
 * Validates a DuplicateExperiment command: the source experiment aggregate must exist, the
 * duplicate id must be non-empty and unused, and the name must pass the shared name rules. The
 * existence checks are MustAsync rules, so the validator has to be run through ValidateAsync.
 */
namespace SollaRix.Server.Services.Contexts.ExperimentContext.Sagas.DuplicateExperiments.Validators {
    using System;
    using SollaRix.Server.Contract;
    using SollaRix.Server.Contract.Infrastructure.Commands;
    using SollaRix.Server.Contract.Infrastructure.Queries;
    using SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.ExperimentDefinitions.Aggregate;
    using SollaRix.Server.Services.Contexts.ExperimentContext.Sagas.DuplicateExperiments.Validators.Components;
    using FluentValidation;

    public class DuplicateExperimentValidator : CommandValidator<DuplicateExperiment> {
        public DuplicateExperimentValidator(
            IAggregateRepository repository,
            IReadModelReader<DuplicateExperimentSagaExperiment> experimentReader) : base()
        {
            // The message lambda gets the command and the id under test and puts that id into the
            // text, so an unknown id reads "ExperimentId <id> does not exist".
            this.RuleFor(item => item.AggregateId).MustAsync((item, _) => repository.ExistsAsync<ExperimentDefinitionAggregate>(item))
                .WithErrorCode("DoesNotExist")
                .WithMessage((DuplicateExperiment _, Guid aggregateId) => $"ExperimentId {aggregateId} does not exist");

            this.RuleFor(item => item.DuplicateExperimentId)
                .NotEmpty()
                .BuildWithError();

            // An id that already belongs to an ExperimentDefinitionAggregate fails with
            // AlreadyExists. An empty Guid reaches this check too, because FluentValidation keeps
            // running rules after the NotEmpty failure by default.
            this.RuleFor(item => item.DuplicateExperimentId)
                .MustAsync(async (item, _) => !await repository.ExistsAsync<ExperimentDefinitionAggregate>(item).ConfigureAwait(false))
                .WithErrorCode("AlreadyExists")
                .WithMessage((DuplicateExperiment _, Guid aggregateId) => $"ExperimentId {aggregateId} already exists");

            // This merges in the name rules, so the duplicate's name must not match any stored
            // DuplicateExperimentSagaExperiment name.
            this.Include(new DuplicateExperimentName<DuplicateExperiment>(experimentReader));
        }
    }
}
