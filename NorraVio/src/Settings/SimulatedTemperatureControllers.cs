/*
 * Configuration record holding the simulated temperature controllers, exposed through
 * ISimulatedChamberSettings.
 */
using System.Diagnostics.CodeAnalysis;
using NorraVio.Device.Settings;
using NorraVio.Extensions;
using Microsoft.Extensions.Options;

namespace NorraVio.Settings;

[ConfigurationSection("SimulatedTemperatureControllers")]
public record SimulatedTemperatureControllers : ISimulatedChamberSettings
{
    /// <summary>
    /// Because it is required, an object initializer that leaves this unset does not compile.
    /// </summary>
    public required SimulatedTemperatureController[] TemperatureControllers { get; set; }
}
