/*
 * Validator for CreateGraph that includes only the Name component, limiting names to 3 to 50
 * characters.
 */
using SollaRix.Server.Contract.Infrastructure.Commands;
using SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.Graphs.Aggregate.Validators.Components;
using SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.Graphs.Commands;

namespace SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.Graphs.Aggregate.Validators
{
    public class CreateGraphValidator : CommandValidator<CreateGraph>
    {
        public CreateGraphValidator()
        {
            // Uses Name, not GraphName, so 51 to 80 characters fails here.
            Include(new Name<CreateGraph>());
        }
    }
}
