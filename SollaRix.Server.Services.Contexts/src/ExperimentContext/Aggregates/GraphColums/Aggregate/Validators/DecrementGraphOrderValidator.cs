/*
 * Validator for DecrementGraphOrder that combines the GraphId and ExperimentId rules; whether the
 * graph exists and can still move up is checked in the aggregate.
 */
using SollaRix.Server.Contract.Infrastructure.Commands;
using SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.GraphColums.Aggregate.Validators.Components;
using SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.GraphColums.Commands;

namespace SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.GraphColums.Aggregate.Validators;

public class DecrementGraphOrderValidator:CommandValidator<DecrementGraphOrder>
{
    public DecrementGraphOrderValidator()
    {
        Include(new GraphId<DecrementGraphOrder>());
        Include(new ExperimentId<DecrementGraphOrder>());
    }
}
