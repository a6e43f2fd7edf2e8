/*
 * Event carrying a user's new first and last name, which UserListReadModelBuilder writes over the
 * stored ones.
 */
using SollaRix.Server.Contract.Infrastructure;
using SollaRix.Server.Services.Contexts.UserContext.Aggregates.Users.Aggregate;

namespace SollaRix.Server.Services.Contexts.UserContext.Aggregates.Users.Events;

public class UserNameChanged : EventBase
{
    public string FirstName { get; set; } = string.Empty;
    public string LastName { get; set; } = string.Empty;
}
