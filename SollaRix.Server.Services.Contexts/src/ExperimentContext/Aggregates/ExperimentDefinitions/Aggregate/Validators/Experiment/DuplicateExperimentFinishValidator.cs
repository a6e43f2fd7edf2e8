/*
 * Validator for DuplicateExperimentFinish commands with an empty constructor, so it contributes no
 * rules. Any checks for that command would be added in this constructor.
 */
using FluentValidation;
using JetBrains.Annotations;

using SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.ExperimentDefinitions.Commands.Experiment;

namespace SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.ExperimentDefinitions.Aggregate.Validators.Experiment;

[UsedImplicitly(ImplicitUseTargetFlags.WithInheritors)]
public class DuplicateExperimentFinishValidator : Contract.Infrastructure.Commands.CommandValidator<DuplicateExperimentFinish>
{
    public DuplicateExperimentFinishValidator()
    {
        
    }
}
