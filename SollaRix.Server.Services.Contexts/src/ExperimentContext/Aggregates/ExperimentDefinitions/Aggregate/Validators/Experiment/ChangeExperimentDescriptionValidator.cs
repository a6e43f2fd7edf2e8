/*
 * Checks ChangeExperimentDescription commands with only the shared ExperimentDescription rule set,
 * the same component that the experiment-creation check includes.
 */
using FluentValidation;
using JetBrains.Annotations;

using SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.ExperimentDefinitions.Commands.Experiment;
using SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.ExperimentDefinitions.Aggregate.Validators.Components.Experiment;

namespace SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.ExperimentDefinitions.Aggregate.Validators.Experiment;

[UsedImplicitly(ImplicitUseTargetFlags.WithInheritors)]
public class ChangeExperimentDescriptionValidator : Contract.Infrastructure.Commands.CommandValidator<ChangeExperimentDescription>
{
    public ChangeExperimentDescriptionValidator()
    {
        // This component is built without a read-model reader, unlike the name and reference-id
        // components.
        Include(new ExperimentDescription<ChangeExperimentDescription>());
        
    }
}
