
/*
 * Describes a temperature controller for a script by id and name, together with a required start
 * temperature and wait time.
 */
namespace SollaRix.Server.Domain.Controller.Runtime;

public record TemperatureControllerForScript
{
    public required Guid Id { get; set; }

    public required string Name { get; set; }

    public required TemperatureControllerForScriptStartTemperature StartTemperature { get; set; }
}

public record TemperatureControllerForScriptStartTemperature
{
    public required double Temperature { get; set; }

    /// <summary>
    /// Stored as a double, so fractional minutes are allowed.
    /// </summary>
    public required double WaitInMinutes { get; set; }
}
