/*
 * Has no members; presence of this type is the only information.
 */
namespace SollaRix.Server.Services.Contexts.DeviceContext
{
    public class ChannelExecuteScriptCapability : IChannelCapability
    {
    }
}
