/*
 * Validates ChangeLowerPlunger commands by including the rules of a LowerPlungerValidator built
 * for that command type. That validator receives the lower-plunger read model reader and the
 * aggregate repository, and creation uses the same rule set.
 */
using System.Runtime.InteropServices;
using SollaRix.Server.Contract.Infrastructure.Commands;
using SollaRix.Server.Contract.Infrastructure.Queries;
using SollaRix.Server.Services.Contexts.MaterialContext.Aggregates.LowerPlungers.Commands;
using SollaRix.Server.Services.Contexts.MaterialContext.Queries.LowerPlungers;
using FluentValidation;

namespace SollaRix.Server.Services.Contexts.MaterialContext.Aggregates.LowerPlungers.Aggregate.Validators
{
    /// <summary>
    /// ComVisible(false) hides this type from COM clients.
    /// </summary>
    [ComVisible(false)]
    public class ChangeLowerPlungerValidator : CommandValidator<ChangeLowerPlunger>
    {
        public ChangeLowerPlungerValidator(
            IReadModelReader<LowerPlunger> lowerPlungerReader,
            IAggregateRepository repository)
        {

            Include(new LowerPlungerValidator<ChangeLowerPlunger>(lowerPlungerReader, repository));
        }        
    }
}
