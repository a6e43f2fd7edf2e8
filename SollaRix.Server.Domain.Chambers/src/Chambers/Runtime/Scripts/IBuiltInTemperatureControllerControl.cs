/*
 * Gives a script direct control of a builtin temperature controller: checking the connection,
 * reading the temperature, and setting it with an optional slope.
 */
namespace SollaRix.Server.Domain.Chambers.Chambers.Runtime.Scripts;

public interface IBuiltInTemperatureControllerControl
{
    bool IsConnected();

    double GetTemperature();

    bool SetTemperature(double temperature, double? slope);
}
