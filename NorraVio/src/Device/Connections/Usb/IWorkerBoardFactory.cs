namespace NorraVio.Device.Connections.Usb;

using System.Threading.Tasks;

using NorraVio.Hardware.HardwareCommunications;

using Worker;

/// <summary>
///     Factory for worker boards
/// </summary>
public interface IWorkerBoardFactory
{
    /// <summary>
    ///     Create a board connection for tht Smart Device (Board).
    /// </summary>
    /// <param name="input">identifier </param>
    /// <returns></returns>
    Task<IWorkerBoard> CreateAsync(ChannelTag input);

    /// <summary>
    ///     Create a simulated board connection for tht Hardware Device (Board).
    /// </summary>
    /// <param name="input">identifier </param>
    /// <returns></returns>
    Task<IWorkerBoard> CreateSimulatedAsync(ChannelTag input);
}
