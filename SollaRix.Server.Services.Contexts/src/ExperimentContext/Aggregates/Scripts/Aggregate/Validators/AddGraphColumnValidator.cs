/*
 * Validates AddGraphColumn commands using only the rules of the shared GraphColumnId component;
 * the one-column limit is enforced later in the aggregate.
 */
using SollaRix.Server.Contract.Infrastructure.Commands;
using SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.Scripts.Aggregate.Validators.Components;
using SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.Scripts.Commands;

namespace SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.Scripts.Aggregate.Validators
{
    public class AddGraphColumnValidator : CommandValidator<AddGraphColumn>
    {
        public AddGraphColumnValidator()
        {
            Include(new GraphColumnId<AddGraphColumn>());
        }
    }
}
