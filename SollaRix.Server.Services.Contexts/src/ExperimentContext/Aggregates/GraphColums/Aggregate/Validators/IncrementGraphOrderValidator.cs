/*
 * Validator for IncrementGraphOrder that combines the GraphId and ExperimentId rules; whether the
 * graph exists and can still move down is checked in the aggregate.
 */
using SollaRix.Server.Contract.Infrastructure.Commands;
using SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.GraphColums.Aggregate.Validators.Components;
using SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.GraphColums.Commands;

namespace SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.GraphColums.Aggregate.Validators;

public class IncrementGraphOrderValidator:CommandValidator<IncrementGraphOrder>
{
    public IncrementGraphOrderValidator()
    {
        Include(new GraphId<IncrementGraphOrder>());
        Include(new ExperimentId<IncrementGraphOrder>());

    }
}
