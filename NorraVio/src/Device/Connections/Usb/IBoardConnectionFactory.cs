namespace NorraVio.Device.Connections.Usb;

using NorraVio.Board;
using NorraVio.Hardware.HardwareCommunications;

/// <summary>
///     Interface: Board Device Factory
/// </summary>
public interface IBoardConnectionFactory
{
    /// <summary>
    ///     Create a board connection for tht Smart Device (Board).
    /// </summary>
    /// <param name="id">identifier </param>
    /// <returns></returns>
    IBoardConnection Create(ChannelTag id);

    /// <summary>
    ///     Create a board connection for tht Smart Device (Board).
    /// </summary>
    /// <param name="id">identifier </param>
    /// <returns></returns>
    IBoardConnection CreateSimulated(ChannelTag id);
}
