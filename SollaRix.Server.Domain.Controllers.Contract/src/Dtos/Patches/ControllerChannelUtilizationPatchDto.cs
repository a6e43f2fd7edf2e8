/*
 * Patch carrying one controller channel's receive and transmit averages and sums; when applied, a
 * null Values sets all four to zero.
 */
using SollaRix.Server.Utils.Common.CQRS;

namespace SollaRix.Server.Domain.Controllers.Contract.Dtos.Patches;

public record ControllerChannelUtilizationPatchDto : IPatch, IServerDto
{
    public Guid ControllerId { get; set; }
    
    public Guid ChannelId { get; set; }
    
    public ChannelUtilizationDto Values { get; set; }
}
