/*
 * Declares no members, so only its type marks this capability on a channel.
 */
namespace SollaRix.Server.Services.Contexts.DeviceContext
{
    public class ChannelChangeCellTagCapability : IChannelCapability
    {
    }
}
