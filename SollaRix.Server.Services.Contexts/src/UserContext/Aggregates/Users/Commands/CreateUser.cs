/*
 * Command for UserAggregate holding login name, password and both names; it implements both the
 * name and the password interfaces, so code written against either one can read its fields.
 */
using SollaRix.Server.Contract.Infrastructure.Commands;

namespace SollaRix.Server.Services.Contexts.UserContext.Aggregates.Users.Commands;

[BelongsToAggregate(typeof(Aggregate.UserAggregate), true)]   
public class CreateUser : CommandBase, IChangeUserNameCommand, IChangePasswordCommand
{
    public string LoginName { get; set; } = string.Empty;
    public string Password { get; set; } = string.Empty;
    public string FirstName { get; set; } = string.Empty;
    public string LastName { get; set; }=string.Empty;
}
