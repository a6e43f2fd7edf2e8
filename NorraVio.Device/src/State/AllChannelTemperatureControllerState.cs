/*
 * A temperature controller state that counts every channel as fixed to it.
 */
namespace NorraVio.Device.State;

public record AllChannelTemperatureControllerState : TemperatureControllerState
{
    public override bool IsFixedTo(ChannelState channel)
    {
        return true;
    }
}
