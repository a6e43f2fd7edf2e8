/*
 * Patch carrying multimeter state values for one channel, addressed by both controller and channel
 * ids.
 */
using SollaRix.Server.Utils.Common.CQRS;
using System;

namespace SollaRix.Server.Domain.Controllers.Contract.Dtos.Patches;

public class MultimeterPatchDto : IPatch
{
    public Guid ControllerId { get; set; }
    public Guid ChannelId { get; set; }
    public MultiMeterStateDto Values { get; set; }
}
