using NorraVio.Core.Observers;

namespace NorraVio.Device.Messages.Messages;

/// <summary>
/// An outgoing notification that the values of channel utilization have changed. 
/// </summary>
public sealed record ControllerChannelUtilizationChangedDto : IDto
{
    /// <summary>
    /// Gets or sets the channel the values belong to.
    /// </summary>
    public Guid ChannelId { get; set; }

    /// <summary>
    /// Gets or sets the sum of number of bytes received over a time window.
    /// </summary>
    public long RxSum { get; set; }

    /// <summary>
    /// Gets or sets the sum of number of bytes transmitted over a time window.
    /// </summary>
    public long TxSum { get; set; }

    /// <summary>
    /// Gets or sets the average number of bytes received per second over a time window.
    /// </summary>
    public double RxAvg { get; set; }

    /// <summary>
    /// Gets or sets the average number of bytes transmitted per second over a time window.
    /// </summary>
    public double TxAvg { get; set; }
}
