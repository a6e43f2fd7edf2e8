/*
 * Checks DecrementExecutionOrder commands by including the CellGroupId and ComposerId rule sets
 * for this command type, with no state or extra rules of its own.
 */
using FluentValidation;
using JetBrains.Annotations;

using SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.ExperimentDefinitions.Commands.Composer;
using SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.ExperimentDefinitions.Aggregate.Validators.Components.CellGroups;
using SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.ExperimentDefinitions.Aggregate.Validators.Components.Composer;

namespace SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.ExperimentDefinitions.Aggregate.Validators.Composer;

[UsedImplicitly(ImplicitUseTargetFlags.WithInheritors)]
public class DecrementExecutionOrderValidator : Contract.Infrastructure.Commands.CommandValidator<DecrementExecutionOrder>
{
    public DecrementExecutionOrderValidator()
    {
        // Here the cell group rules are added first, the reverse of the other two composer
        // validators, so they run ahead of the composer rules.
        Include(new CellGroupId<DecrementExecutionOrder>());
        Include(new ComposerId<DecrementExecutionOrder>());
        
    }
}
