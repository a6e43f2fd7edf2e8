/*
 * Command for UserAggregate carrying a new Password, exposed through IChangePasswordCommand so
 * code written against that interface can read it.
 */
using SollaRix.Server.Contract.Infrastructure.Commands;

namespace SollaRix.Server.Services.Contexts.UserContext.Aggregates.Users.Commands;

[BelongsToAggregate(typeof(Aggregate.UserAggregate))]   
public class ChangePassword : CommandBase,IChangePasswordCommand
{
    public string Password { get; set; }=string.Empty;
}
