/*
 * Validator for RemoveGraph that includes the shared GraphId rules; the aggregate checks
 * separately that the graph belongs to the column.
 */
using SollaRix.Server.Contract.Infrastructure.Commands;
using SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.GraphColums.Aggregate.Validators.Components;
using SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.GraphColums.Commands;

namespace SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.GraphColums.Aggregate.Validators;

public class RemoveGraphValidator:CommandValidator<RemoveGraph>
{
    public RemoveGraphValidator()
    {
        Include(new GraphId<RemoveGraph>());

    }
}
