/*
 * Declares a disposable collection of temperature controllers that are created by tag and removed
 * by device path, with one message stream.
 */
using System;
using System.Threading.Tasks;
using NorraVio.Core;
using NorraVio.Hardware;
using NorraVio.Hardware.HardwareCommunications;

namespace NorraVio.Device;

public interface ITemperatureControllerCollection : IAsyncDisposable
{
    IObservable<object> Messages { get; }

    Task CreateAndStartAsync(TemperatureControllerTag temperatureControllerTag);
    
    TemperatureControllerTag GetTemperatureControllerTag(string devPath);
    
    Task RemoveAsync(string devPath);
    /// <summary>
    /// Because slope is nullable, a set point can be sent without a slope.
    /// </summary>
    Task SetTemperatureSetPointAsync(Guid id, double setPoint, double? slope);
}
