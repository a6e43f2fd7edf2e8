/*
 * Starts a temperature controller link, sets its set point with an optional slope, and streams its
 * messages.
 */
namespace NorraVio.Board;

public interface ITemperatureControllerConnection : IAsyncDisposable
{
    Task StartAsync();
    Task SetTemperatureSetPointAsync(double setPoint, double? slope);
    IObservable<object> Messages { get; }
    string GetDescription();
}
