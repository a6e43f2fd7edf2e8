/*
 * Validator for ChangeGraphLayout that declares no rules of its own, so any checks come from the
 * CommandValidator base.
 */
using SollaRix.Server.Contract.Infrastructure.Commands;
using SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.GraphColums.Aggregate.Validators.Components;
using SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.GraphColums.Commands;

namespace SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.GraphColums.Aggregate.Validators;

public class ChangeGraphLayoutValidator:CommandValidator<ChangeGraphLayout>
{
    
}
