/*
 * Carries no data; only its type identifies this channel capability.
 */
namespace SollaRix.Server.Services.Contexts.DeviceContext
{
    public class ChannelDetectCellCapability : IChannelCapability
    {
    }
}
