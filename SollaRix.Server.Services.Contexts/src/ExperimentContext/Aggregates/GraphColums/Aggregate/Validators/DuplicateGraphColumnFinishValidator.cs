/*
 * Validator for DuplicateGraphColumnFinish that declares no rules; the aggregate also turns this
 * command into an event without checks.
 */
using SollaRix.Server.Contract.Infrastructure.Commands;
using SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.GraphColums.Aggregate.Validators.Components;
using SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.GraphColums.Commands;

namespace SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.GraphColums.Aggregate.Validators;

public class DuplicateGraphColumnFinishValidator:CommandValidator<DuplicateGraphColumnFinish>
{
    
}
