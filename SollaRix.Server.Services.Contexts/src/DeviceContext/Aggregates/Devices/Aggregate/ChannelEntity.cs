/*
 * Models a device channel identified solely by ChannelId: equality, hashing and both operators
 * compare only that Guid, ignoring Name and capabilities.
 */
using System;
using System.Collections.Generic;

namespace SollaRix.Server.Services.Contexts.DeviceContext.Aggregates.Devices.Aggregate;

public class ChannelEntity
{
    public ChannelEntity(Guid channelId)
    {
        ChannelId = channelId;
    }

    public Guid ChannelId { get; set; }

    public string? Name { get; set; }

    public IList<IChannelCapability> ChannelCapabilities { get; set; } = new List<IChannelCapability>();

    protected bool Equals(ChannelEntity other)
    {
        return ChannelId.Equals(other.ChannelId);
    }

    public override bool Equals(object? obj)
    {
        if (ReferenceEquals(null, obj))
        {
            return false;
        }

        if (ReferenceEquals(this, obj))
        {
            return true;
        }

        // Exact runtime types must match, so a subclass never equals a base instance with the same
        // id.
        return obj.GetType() == GetType() && Equals((ChannelEntity)obj);
    }

    public override int GetHashCode()
    {
        return ChannelId.GetHashCode();
    }

    public static bool operator ==(ChannelEntity left, ChannelEntity right)
    {
        // object.Equals handles nulls: two nulls are equal, one null is not, else the override
        // runs.
        return Equals(left, right);
    }

    public static bool operator !=(ChannelEntity left, ChannelEntity right)
    {
        return !Equals(left, right);
    }
}
