/*
 * Command with no data beyond CommandBase, bound to LowerPlungerAggregate with the flag false, as
 * ChangeLowerPlunger is.
 */
using SollaRix.Server.Contract.Infrastructure.Commands;
using SollaRix.Server.Services.Contexts.MaterialContext.Aggregates.LowerPlungers.Aggregate;

namespace SollaRix.Server.Services.Contexts.MaterialContext.Aggregates.LowerPlungers.Commands
{
    [BelongsToAggregate(typeof(LowerPlungerAggregate), false)]
    public class DeleteLowerPlunger : CommandBase
    {
    }
}
