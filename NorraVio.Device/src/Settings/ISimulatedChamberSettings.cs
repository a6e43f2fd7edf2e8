/*
 * Settings contract that holds the simulated temperature controllers as a settable array.
 */
namespace NorraVio.Device.Settings;

public interface ISimulatedChamberSettings
{
    SimulatedTemperatureController[] TemperatureControllers { get; set; }
}
