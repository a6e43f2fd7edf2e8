/*
 * Builds a hardware communication from its input, either asynchronously or synchronously.
 */
namespace NorraVio.Hardware.HardwareCommunications;

public interface IHardwareCommunicationFactory
{
    Task<IHardwareCommunication> CreateAsync(HardwareCommunicationInput input);

    IHardwareCommunication Create(HardwareCommunicationInput input);
}
