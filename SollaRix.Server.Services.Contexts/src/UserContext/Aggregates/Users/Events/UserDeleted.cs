/*
 * Event with no data; both user read model builders delete the user's row when it arrives.
 */
using SollaRix.Server.Contract.Infrastructure;
using SollaRix.Server.Services.Contexts.UserContext.Aggregates.Users.Aggregate;

namespace SollaRix.Server.Services.Contexts.UserContext.Aggregates.Users.Events;

public class UserDeleted : EventBase
{
}
