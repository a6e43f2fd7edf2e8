/*
 * Event with no data of its own; UserListReadModelBuilder handles it by setting the stored user's
 * IsActive to false.
 */
using SollaRix.Server.Contract.Infrastructure;
using SollaRix.Server.Services.Contexts.UserContext.Aggregates.Users.Aggregate;

namespace SollaRix.Server.Services.Contexts.UserContext.Aggregates.Users.Events;
using System.Diagnostics.CodeAnalysis;

[SuppressMessage("Security Code Scan", "SCS0005:Weak random number generator.", Justification = "<Pending>")]
public class UserDeactivated : EventBase
{

}
