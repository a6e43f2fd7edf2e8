/*
 * Declares the validator for DeleteExperiment commands. Its constructor registers no rules, so
 * this class adds no checks beyond whatever the base CommandValidator defines.
 */
using FluentValidation;
using JetBrains.Annotations;

using SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.ExperimentDefinitions.Commands.Experiment;

namespace SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.ExperimentDefinitions.Aggregate.Validators.Experiment;

[UsedImplicitly(ImplicitUseTargetFlags.WithInheritors)]
public class DeleteExperimentValidator : Contract.Infrastructure.Commands.CommandValidator<DeleteExperiment>
{
    public DeleteExperimentValidator()
    {
        
    }
}
