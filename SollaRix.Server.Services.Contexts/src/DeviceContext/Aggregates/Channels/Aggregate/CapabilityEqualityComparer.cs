/*
 * Compares channel capabilities by runtime type alone, so two instances of one capability class
 * match whatever their values.
 */
namespace SollaRix.Server.Services.Contexts.DeviceContext.Aggregates.Channels.Aggregate;

public class CapabilityEqualityComparer: IEqualityComparer<IChannelCapability>
{
    public bool Equals(IChannelCapability? x, IChannelCapability? y)
    {
        // Null matches nothing, not even another null.
        return y != null && x != null && x.GetType() == y.GetType();
    }

    public int GetHashCode(IChannelCapability obj)
    {
        return obj.GetType().GetHashCode();
    }
}
