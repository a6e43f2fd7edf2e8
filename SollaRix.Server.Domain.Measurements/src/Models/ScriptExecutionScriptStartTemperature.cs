/*
 * Holds a start temperature and a wait in minutes, and both must be set on creation.
 */
namespace SollaRix.Server.Domain.Measurements.Models;

public record ScriptExecutionScriptStartTemperature
{
    public required double Temperature { get; set; }

    public required double WaitInMinutes { get; set; }
}
