/*
 * Query response for one cell's assignment within a cell group. The constructor sets only the
 * experiment and cell group ids; CellTag, IsAssigned, DeviceId, ChannelId and HasPatButton keep
 * their defaults (null, false, Guid.Empty) until set.
 */
using SollaRix.Server.Contract.Infrastructure.Queries;
using System;

namespace SollaRix.Server.Contract.Contexts.ExperimentContext.Queries.CellsAssignment;

public class CellAssignment : ResponseBase
{
    public CellAssignment(Guid responseId, long versionNumber, Guid experimentId, Guid cellGroupId)
        : base(responseId, versionNumber)
    {
        ExperimentId = experimentId;
        CellGroupId = cellGroupId;
    }

    public Guid ExperimentId { get; set; }

    public Guid CellGroupId { get; set; }

    public string CellTag { get; set; }
    public bool IsAssigned { get; set; }
    public Guid DeviceId { get; set; }
    public Guid ChannelId { get; set; }
    public bool HasPatButton { get; set; }
}
