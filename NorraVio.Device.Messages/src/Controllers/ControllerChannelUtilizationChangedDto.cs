/*
 * Carries one channel's receive and transmit sums and averages, keyed by ChannelId, as an IDto
 * message.
 */
using NorraVio.Device.Messages.Other;

namespace NorraVio.Device.Messages.Controllers;

public record ControllerChannelUtilizationChangedDto : IDto
{
    public Guid ChannelId { get; set; }
    public long RxSum { get; set; }
    public long TxSum { get; set; }
    public double RxAvg { get; set; }
    public double TxAvg { get; set; }
}
