namespace NorraVio.Device.Connections.Usb;

using NorraVio.Board;
using NorraVio.Hardware.HardwareCommunications;

/// <summary>
/// Factory for Temperature Controller
/// </summary>
public interface ITemperatureControllerConnectionFactory
{
    /// <summary>
    ///     Create a Temperature controller connection.
    /// </summary>
    /// <param name="temperatureControllerTag"></param>
    /// <returns></returns>
    ITemperatureControllerConnection Create(TemperatureControllerTag temperatureControllerTag);
}
