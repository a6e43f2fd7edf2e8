/*
 * Empty marker; its type alone stands for this channel capability.
 */
namespace SollaRix.Server.Services.Contexts.DeviceContext
{
    public class ChannelResetCapability : IChannelCapability
    {
    }
}
