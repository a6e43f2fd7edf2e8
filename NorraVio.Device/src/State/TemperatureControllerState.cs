/*
 * Mutable record of a temperature controller's identity, set point, reading, assignment mode and
 * type; the simulated subtype takes channel-fixing logic as a delegate and drifts its reading
 * toward the set point when polled.
 */
namespace NorraVio.Device.State;

public record TemperatureControllerState
{
    public required Guid TemperatureControllerId { get; set; }
    public required string TemperatureControllerName { get; set; }
    public double? SetPointTemperature { get; set; } = null!;
    public double Temperature { get; set; }
    public required TemperatureControllerAssignmentMode AssignmentMode { get; set; }
    public required TemperatureControllerType Type { get; set; }

    /// <summary>
    /// The base type treats no channel as fixed.
    /// </summary>
    public virtual bool IsFixedTo(ChannelState channel) { return false; }
}

public record SimulatedTemperatureControllerState : TemperatureControllerState
{
    public Func<ChannelState, bool> IsFixedToFunc { get; set; } = (_) => { return false; };
    /// <summary>
    /// MinValue marks that no adjustment step has started yet.
    /// </summary>
    private DateTimeOffset _lastTemperatureAdjustment = DateTimeOffset.MinValue;
    public override bool IsFixedTo(ChannelState channel) { return IsFixedToFunc(channel); }
    public void AdjustTemperatureAutomatically()
    {
        if (SetPointTemperature is not null)
        {
            // The first call only starts the clock, so Temperature stays unchanged until a call
            // more than a second later.
            if (_lastTemperatureAdjustment == DateTimeOffset.MinValue)
            {
                _lastTemperatureAdjustment = DateTimeOffset.Now;
            }

            double diff = (double)(SetPointTemperature - Temperature);
            if (_lastTemperatureAdjustment.AddSeconds(1) < DateTimeOffset.Now)
            {
                _lastTemperatureAdjustment = DateTimeOffset.Now;
                // Example: set point 40, temperature 20 gives diff 20 and a new reading of 30; the
                // next step gives 35, halving the gap each time.
                Temperature += diff / 2.0;
            }
        }
    }
}
