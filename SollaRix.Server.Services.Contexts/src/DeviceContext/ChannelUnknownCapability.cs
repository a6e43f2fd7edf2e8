/*
 * Channel capability that carries only a capability name, given at construction and still settable
 * afterwards.
 */
namespace SollaRix.Server.Services.Contexts.DeviceContext
{
    public class ChannelUnknownCapability : IChannelCapability
    {
        public string UnknownCapabilityName { get; set; }

        public ChannelUnknownCapability(string unknownCapabilityName)
        {
            UnknownCapabilityName = unknownCapabilityName;
        }
    }
}
