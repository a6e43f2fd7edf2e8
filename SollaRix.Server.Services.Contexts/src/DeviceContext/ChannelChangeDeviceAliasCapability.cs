/*
 * Has no members; the type itself is the whole capability marker.
 */
namespace SollaRix.Server.Services.Contexts.DeviceContext
{
    public class ChannelChangeDeviceAliasCapability : IChannelCapability
    {
    }
}
