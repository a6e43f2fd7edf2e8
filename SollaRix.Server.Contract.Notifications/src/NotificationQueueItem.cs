/*
 * One queued notification request: its operation kind, a reason, and optionally an entity id, a
 * connected entity type or a patch.
 */
using SollaRix.Server.Utils.Common.CQRS;

namespace SollaRix.Server.Contract.Notifications
{
    public class NotificationQueueItem
    {
        public required string Reason { get; set; }
        public UpdateOperationType OperationType { get; set; }
        public string? EntityType { get; set; }

        public Guid? EntityId { get; set; }
        public IPatch? Patch { get; set; }
    }
}
