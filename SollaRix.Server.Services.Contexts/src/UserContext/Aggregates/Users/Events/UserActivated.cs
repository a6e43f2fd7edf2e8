/*
 * Event with no data of its own; UserListReadModelBuilder sets the user's IsActive to true on it.
 */
using SollaRix.Server.Contract.Infrastructure;
using SollaRix.Server.Services.Contexts.UserContext.Aggregates.Users.Aggregate;

namespace SollaRix.Server.Services.Contexts.UserContext.Aggregates.Users.Events;

public class UserActivated : EventBase
{

}
