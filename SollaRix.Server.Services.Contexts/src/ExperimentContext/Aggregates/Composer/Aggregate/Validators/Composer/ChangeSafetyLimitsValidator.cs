/*
 * Validates ChangeSafetyLimits commands entirely through the shared SafetyLimits component, whose
 * rules are added to this validator in its constructor.
 */
using SollaRix.Server.Contract.Infrastructure.Commands;
using SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.Composer.Aggregate.Validators.Composer.Components;
using SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.Composer.Commands.Composer;

namespace SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.Composer.Aggregate.Validators.Composer;

public class ChangeSafetyLimitsValidator : CommandValidator<ChangeSafetyLimits>
{
    public ChangeSafetyLimitsValidator()
    {
        Include(new SafetyLimits<ChangeSafetyLimits>());
    }
}
