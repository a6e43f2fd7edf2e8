/*
 * Validates CreateLowerPlunger commands with the shared LowerPlungerValidator rules, built from
 * the read model reader and aggregate repository passed in. Changing those rules affects both
 * creation and change commands.
 */
using System.Runtime.InteropServices;
using SollaRix.Server.Contract.Infrastructure.Commands;
using SollaRix.Server.Contract.Infrastructure.Queries;
using SollaRix.Server.Services.Contexts.MaterialContext.Aggregates.LowerPlungers.Commands;
using SollaRix.Server.Services.Contexts.MaterialContext.Queries.LowerPlungers;

namespace SollaRix.Server.Services.Contexts.MaterialContext.Aggregates.LowerPlungers.Aggregate.Validators
{
    [ComVisible(false)]
    public class CreateLowerPlungerValidator : CommandValidator<CreateLowerPlunger>
    {
        public CreateLowerPlungerValidator(
            IReadModelReader<LowerPlunger> lowerPlungerReader,
            IAggregateRepository repository)
        {
            Include(new LowerPlungerValidator<CreateLowerPlunger>(lowerPlungerReader, repository));
        }
    }
}
