/*
 * Validates ChangeUpperPlunger commands by reusing the shared UpperPlungerValidator rules, built
 * for this command type.
 */
using SollaRix.Server.Contract.Infrastructure.Commands;
using SollaRix.Server.Contract.Infrastructure.Queries;
using SollaRix.Server.Services.Contexts.MaterialContext.Aggregates.UpperPlungers.Commands;
using SollaRix.Server.Services.Contexts.MaterialContext.Queries.UpperPlungers;
using System.Runtime.InteropServices;

namespace SollaRix.Server.Services.Contexts.MaterialContext.Aggregates.UpperPlungers.Aggregate.Validators
{
    [ComVisible(false)]
    public class ChangeUpperPlungerValidator : CommandValidator<ChangeUpperPlunger>
    {
        /// <summary>
        /// The reader and repository are passed straight to the shared validator, and no rules
        /// specific to the change command are added.
        /// </summary>
        public ChangeUpperPlungerValidator(IReadModelReader<UpperPlunger> upperPlungerReader, IAggregateRepository repository)
        {
            Include(new UpperPlungerValidator<ChangeUpperPlunger>(upperPlungerReader, repository));
        }
    }
}
