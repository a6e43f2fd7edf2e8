using MessagePack;

namespace SollaRix.Server.Contract.Notification.SignalR.Device;

/// <summary>
///   Device nominal temperature has changed.
/// </summary>
/// <param name="DeviceId"> The device id of the device. </param>
/// <param name="DeviceVersionNumber"> The current version number of the device. </param>
/// <param name="IsTemperatureControlled"> If the temperature is controlled by this device. </param>
/// <param name="NominalTemperature"> The nominal temperature to use, while running a testplan. </param>
[MessagePackObject]
public record DeviceNominalTemperatureChangedMessage : IConcurrentSignalRMessage
{
    /// <summary>
    ///   Device id of the device.
    /// </summary>
    [Key(0)]
    public Guid DeviceId { get; init; }

    /// <summary>
    ///   The current version number of the device.
    /// </summary>
    [Key(1)]
    public long DeviceVersionNumber { get; init; }

    /// <summary>
    ///   If the temperature is controlled with this device.
    /// </summary>
    [Key(2)]
    public bool IsTemperatureControlled { get; init; }

    /// <summary>
    ///   Nominal temperature to use, while running a testplan.
    /// </summary>
    [Key(3)]
    public decimal NominalTemperature { get; init; }
}
