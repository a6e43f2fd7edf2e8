/*
 * Defines a subscribable single query that returns a MultiMeterDto, addressed by a controller id
 * and a channel id together.
 */
using SollaRix.Server.Utils.Common.CQRS;

namespace SollaRix.Server.Domain.Controllers.Contract;

[EntityInformation(Name = "MultiMeter")]
public record GetControllerChannelMultimeter : ISubscribableSingleQuery<MultiMeterDto>
{
    public Guid ControllerId { get; set; }

    public Guid ChannelId { get; set; }

    public bool IsInterestedIn(IQueryContext context) => true;
}
