/*
 * Validator bound to EnableHardwareDataReduction commands, mirroring the disable case. Its
 * constructor registers no rules.
 */
using FluentValidation;
using JetBrains.Annotations;

using SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.ExperimentDefinitions.Commands.Experiment;

namespace SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.ExperimentDefinitions.Aggregate.Validators.Experiment;

[UsedImplicitly(ImplicitUseTargetFlags.WithInheritors)]
public class EnableDataReductionValidator : Contract.Infrastructure.Commands.CommandValidator<EnableHardwareDataReduction>
{
    public EnableDataReductionValidator()
    {
        
    }
}
