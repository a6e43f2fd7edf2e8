/*
 * Empty capability class; the type alone signals this channel capability.
 */
namespace SollaRix.Server.Services.Contexts.DeviceContext
{
    public class ChannelChangeTemperatureCapability : IChannelCapability
    {
    }
}
