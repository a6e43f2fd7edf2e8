namespace SollaRix.Server.Domain.Measurements.Models;

/// <summary>
/// SetPointTemperature, RequestedAt and TemperatureControllerId are required, so every object
/// initializer must set all three; other members may keep defaults.
/// </summary>
public record ScriptExecutionStatisticsTemperatureRequest
{
    public required double SetPointTemperature { get; set; }

    public bool IsDoneWaiting { get; set; }
    
    public double WaitInMinutes { get; set; }
    
    public required DateTimeOffset RequestedAt { get; set; }
    
    /// <summary>
    /// The Id of the controller that is set to control the test cell temperature.
    /// </summary>
    public required Guid TemperatureControllerId { get; set; }
    
    /// <summary>
    /// Indicates the maximum slope for the wait action.
    /// </summary>
    public double? MaximumSlope { get; set; }
    
    /// <summary>
    /// Indicates the time the wait action will end.
    /// </summary>
    public DateTimeOffset? WillWaitUntil { get; set; }
}
