/*
 * Immutable record pairing a temperature controller's Guid with its name.
 */
namespace SollaRix.Server.Domain.Measurements.Models;

public record ScriptExecutionTemperatureControllerReference(Guid TemperatureControllerId, string TemperatureControllerName);
