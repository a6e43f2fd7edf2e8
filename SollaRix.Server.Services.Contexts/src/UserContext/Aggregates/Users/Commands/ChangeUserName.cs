/*
 * Command for UserAggregate carrying a first and last name, both empty strings rather than null
 * when not set, exposed through IChangeUserNameCommand.
 */
using SollaRix.Server.Contract.Infrastructure.Commands;

namespace SollaRix.Server.Services.Contexts.UserContext.Aggregates.Users.Commands;

[BelongsToAggregate(typeof(Aggregate.UserAggregate))]   
public class ChangeUserName : CommandBase, IChangeUserNameCommand
{
    public string FirstName { get; set; } = string.Empty;
    public string LastName { get; set; } = string.Empty;
}
