/*
 * Checks CreateExperiment commands in two stages. First it confirms that the repository holds no
 * ExperimentDefinitionAggregate under the command's AggregateId, and then it runs the shared name,
 * description and reference-id rule sets. The name and reference-id components both receive the
 * same injected reader instance.
 */
using FluentValidation;
using JetBrains.Annotations;

using SollaRix.Server.Contract.Infrastructure.Commands;
using SollaRix.Server.Contract.Contexts.ExperimentContext.Queries.Experiments;
using SollaRix.Server.Contract.Infrastructure.Queries;

using SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.ExperimentDefinitions.Commands.Experiment;
using SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.ExperimentDefinitions.Aggregate.Validators.Components.Experiment;

namespace SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.ExperimentDefinitions.Aggregate.Validators.Experiment;

[UsedImplicitly(ImplicitUseTargetFlags.WithInheritors)]
public class CreateExperimentValidator : Contract.Infrastructure.Commands.CommandValidator<CreateExperiment>
{
    public CreateExperimentValidator(IReadModelReader<Contract.Contexts.ExperimentContext.Queries.Experiments.Experiment> reader,
                                     IAggregateRepository repository)
    {
        // The rule passes only when ExistsAsync returns false. Because the check is asynchronous,
        // this validator has to be run through ValidateAsync. The cancellation token is ignored.
        // On failure the error code is AlreadyExists, and the message lambda's second argument is
        // the AggregateId value, which is interpolated into the text.
        RuleFor(item => item.AggregateId).MustAsync(async (aggregateId, _) => !await repository.ExistsAsync<ExperimentDefinitionAggregate>(aggregateId).ConfigureAwait(false))
                                         .WithErrorCode("AlreadyExists")
                                         .WithMessage((_, aggregateId) => $"ExperimentId {aggregateId} already exists");
        // The shared rule sets are added after the existence check, in the order name,
        // description, reference id.
        Include(new ExperimentName<CreateExperiment>(reader));
        Include(new ExperimentDescription<CreateExperiment>());
        Include(new ExperimentRefId<CreateExperiment>(reader));
        
    }
}
