/*
 * Validator for AddGraph that includes the shared GraphId rules; duplicate ids are rejected in the
 * aggregate, not here.
 */
using SollaRix.Server.Contract.Infrastructure.Commands;
using SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.GraphColums.Aggregate.Validators.Components;
using SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.GraphColums.Commands;

namespace SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.GraphColums.Aggregate.Validators;

public class AddGrapValidator:CommandValidator<AddGraph>
{
    public AddGrapValidator()
    {
        Include(new GraphId<AddGraph>());

    }
}
