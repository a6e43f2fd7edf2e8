/*
 * Empty command bound to UserAggregate by its attribute; it carries only what CommandBase holds.
 */
using SollaRix.Server.Contract.Infrastructure.Commands;

namespace SollaRix.Server.Services.Contexts.UserContext.Aggregates.Users.Commands;

[BelongsToAggregate(typeof(Aggregate.UserAggregate))]   
public class ActivateUser : CommandBase
{
}
