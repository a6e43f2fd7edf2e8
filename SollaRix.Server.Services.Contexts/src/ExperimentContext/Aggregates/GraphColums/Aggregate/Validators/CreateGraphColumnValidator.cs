/*
 * Validator for CreateGraphColumn that includes the shared Name rule, so the column name must be 3
 * to 50 characters long.
 */
using SollaRix.Server.Contract.Infrastructure.Commands;
using SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.GraphColums.Aggregate.Validators.Components;
using SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.GraphColums.Commands;

namespace SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.GraphColums.Aggregate.Validators;

public class CreateGraphColumnValidator:CommandValidator<CreateGraphColumn>
{
    public CreateGraphColumnValidator()
    {
        Include(new Name<CreateGraphColumn>());
    }
}
