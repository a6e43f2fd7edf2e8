/*
 * Checks RenameExperiment commands by including the ExperimentName rule set, built with the
 * injected experiment read-model reader. CreateExperimentValidator uses the same component for new
 * experiments.
 */
using FluentValidation;
using JetBrains.Annotations;

using SollaRix.Server.Contract.Contexts.ExperimentContext.Queries.Experiments;
using SollaRix.Server.Contract.Infrastructure.Queries;

using SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.ExperimentDefinitions.Commands.Experiment;
using SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.ExperimentDefinitions.Aggregate.Validators.Components.Experiment;

namespace SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.ExperimentDefinitions.Aggregate.Validators.Experiment;

[UsedImplicitly(ImplicitUseTargetFlags.WithInheritors)]
public class RenameExperimentValidator : Contract.Infrastructure.Commands.CommandValidator<RenameExperiment>
{
    public RenameExperimentValidator(IReadModelReader<Contract.Contexts.ExperimentContext.Queries.Experiments.Experiment> reader)
    {
        // Only the name is checked here. Description and reference id are handled by their own
        // command validators.
        Include(new ExperimentName<RenameExperiment>(reader));
        
    }
}
