/*
 * Carries one temperature set-point request by value, tying it to a controller, experiment, test
 * cell and script execution.
 */
namespace SollaRix.Server.Domain.Chambers.Chambers.Runtime;

public record struct QueuedTemperatureRequest
{
    public required Guid TemperatureControllerId { get; set; }
    public required Guid ExperimentId { get; set; }
    public required string ExperimentName { get; set; }
    public required Guid TestCellId { get; set; }
    public required string TestCellTag { get; set; }
    public required Guid ScriptExecutionId { get; set; }
    /// <summary>
    /// Unlike the members above, this and SetPointTemperature aren't required, so they keep their
    /// default values if an initializer leaves them out.
    /// </summary>
    public DateTimeOffset RequestedAt { get; set; }
    public double SetPointTemperature { get; set; }
    public double? MaximumSlope { get; set; }
}
