/*
 * Lets temperature controllers ask the measurement side for upcoming set points, either one
 * controller at a time given its current set point, which may yield null, or for several
 * controllers at once.
 */
namespace SollaRix.Server.Domain.Chambers.Chambers.Runtime;

public interface ITemperatureControllerToMeasurementCrossDomainService
{
    public RequestedTemperatureByScriptOrUser? GetNextSetPoint(Guid temperatureControllerId, TemperatureControllerSetPoint currentSetpoint);

    public QueuedTemperatureRequest[] GetNextSetPoints(Guid[] temperatureControllerId);
}
