/*
 * Event recording a user's new password as a hash and its salt; UserPasswordReadModelBuilder
 * copies both onto the stored UserPasswords row.
 */
using SollaRix.Server.Contract.Infrastructure;
using SollaRix.Server.Services.Contexts.UserContext.Aggregates.Users.Aggregate;

namespace SollaRix.Server.Services.Contexts.UserContext.Aggregates.Users.Events;

public class PasswordChanged : EventBase
{
    public string PasswordHash { get; set; }=string.Empty;
    public string Salt { get; set; } = string.Empty;
}
