/*
 * Validator bound to DisableHardwareDataReduction commands despite its shorter class name. Its
 * constructor adds no rules.
 */
using FluentValidation;
using JetBrains.Annotations;

using SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.ExperimentDefinitions.Commands.Experiment;

namespace SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.ExperimentDefinitions.Aggregate.Validators.Experiment;

[UsedImplicitly(ImplicitUseTargetFlags.WithInheritors)]
public class DisableDataReductionValidator : Contract.Infrastructure.Commands.CommandValidator<DisableHardwareDataReduction>
{
    public DisableDataReductionValidator()
    {
        
    }
}
