/*
 * Event data that carries a replacement custom script for one composer on a device channel and
 * cell group, along with the script's hash.
 */
using System;
using SollaRix.Server.Contract.Infrastructure;

namespace SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.ExperimentExecutionChannels.Events;

public class CustomScriptUpdatedExperimentExecutionChannel : EventBase
{
    public Guid ComposerId { get; set; }
    public Guid ChannelId { get; set; }
    public Guid DeviceId { get; set; }
    public Guid CellGroupId { get; set; }
    public Guid ExperimentId { get; set; }
    /// <summary>
    /// The body is held as 16-bit words, and no check in this class compares it against
    /// CustomScriptHash.
    /// </summary>
    public UInt16[] CustomScriptBody { get; set; }
    public String CustomScriptHash { get; set; }
}
