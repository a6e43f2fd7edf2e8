/*
 * Command with no data beyond CommandBase, tied to UserAggregate through the attribute.
 */
using SollaRix.Server.Contract.Infrastructure.Commands;
using SollaRix.Server.Services.Contexts.UserContext.Aggregates.Users.Aggregate;

namespace SollaRix.Server.Services.Contexts.UserContext.Aggregates.Users.Commands;

[BelongsToAggregate(typeof(UserAggregate), false)]
public class DeleteUser
	: CommandBase
{
}
