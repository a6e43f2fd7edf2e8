/*
 * Carries the same nine fields, in the same key order, as the cell assigned notification, and
 * MessagePack serializes it as an integer-keyed array.
 */
using MessagePack;

namespace SollaRix.Server.Contract.Notification.SignalR.CellsAssignment;

[MessagePackObject]
public record CellAssignmentRemovedMessage : IConcurrentSignalRMessage
{
    [Key(0)] public Guid ExperimentId { get; set; }

    [Key(1)] public Guid CellGroupId { get; set; }

    /// <summary>
    /// Holds null until set, because null! only silences the nullable warning.
    /// </summary>
    [Key(2)] public string CellTag { get; set; } = null!;

    [Key(3)] public Guid ChannelId { get; set; }

    [Key(4)] public Guid ExperimentCellId { get; set; }

    [Key(5)] public long VersionNumber { get; set; }

    [Key(6)] public bool IsAssignable { get; set; }

    [Key(7)] public bool AutoAssigned { get; set; }

    [Key(8)] public bool HasPatButton { get; set; }
}
