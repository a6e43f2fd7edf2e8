namespace NorraVio.Device.State;

public record TemperatureControllerInChannelCurrentState
{
    /// <summary>
    /// Setpoint may be null; the reading below defaults to 0 instead.
    /// </summary>
    public double? SetPointTemperature { get; set; }  // Current setpoint temperature
    public double CurrentTemperature { get; set; }    // Current temperature
}
