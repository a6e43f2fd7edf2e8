/*
 * Value-type record bundling an entity type, optional id, reason, and optional context and patch.
 */
using SollaRix.Server.Utils.Common.CQRS;

namespace SollaRix.Server.Contract.Notifications;

public record struct NotificationObject(string EntityType, Guid? UpdatedId, string Reason, IQueryContext Context = null, IPatch Patch = null)
{
}
