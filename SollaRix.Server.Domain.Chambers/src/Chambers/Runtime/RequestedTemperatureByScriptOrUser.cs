/*
 * Value record of a temperature setpoint, optional maximum slope, and request time.
 */
namespace SollaRix.Server.Domain.Chambers.Chambers.Runtime;

public record struct RequestedTemperatureByScriptOrUser(
    double Setpoint,
    double? MaximumSlope,
    DateTimeOffset RequestedAt
);
