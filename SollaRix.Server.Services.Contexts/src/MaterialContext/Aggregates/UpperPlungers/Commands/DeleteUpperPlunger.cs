/*
 * Requests removal of an upper plunger and carries no fields of its own beyond what CommandBase
 * supplies.
 */
using SollaRix.Server.Contract.Infrastructure.Commands;
using SollaRix.Server.Services.Contexts.MaterialContext.Aggregates.UpperPlungers.Aggregate;

namespace SollaRix.Server.Services.Contexts.MaterialContext.Aggregates.UpperPlungers.Commands;

[BelongsToAggregate(typeof(UpperPlungerAggregate), false)]
public class DeleteUpperPlunger : CommandBase
{
}
