/*
 * Composite key joining a dispatcher key of type T with a client id string, so one dispatcher key
 * stays separate for each client. Equality, hashing and the == and != operators all compare both
 * parts by value, so hashed lookups agree with ==.
 */
using System;

namespace SollaRix.Server.Contract.Infrastructure.Queries.Stream.Chunk;

public class ClientKey<T> : IEquatable<ClientKey<T>>
{
    public ClientKey(T dispatcherKey, string clientId)
    {
        DispatcherKey = dispatcherKey;
        ClientId = clientId;
    }

    public T DispatcherKey { get; }

    public string ClientId { get; }

    public bool Equals(ClientKey<T> other)
    {
        if (ReferenceEquals(null, other))
        {
            return false;
        }

        if (ReferenceEquals(this, other))
        {
            return true;
        }

        // Static object.Equals treats two null dispatcher keys as equal and otherwise uses T's own
        // Equals; ClientId compares by string value.
        return Equals(DispatcherKey, other.DispatcherKey) && ClientId == other.ClientId;
    }

    public override bool Equals(object obj)
    {
        if (ReferenceEquals(null, obj))
        {
            return false;
        }

        if (ReferenceEquals(this, obj))
        {
            return true;
        }

        // Requiring the exact runtime type means an instance of a derived type never equals a base
        // instance.
        return obj.GetType() == GetType() && Equals((ClientKey<T>)obj);
    }

    public override int GetHashCode()
    {
        unchecked
        {
            // Null parts hash as 0.
            return (DispatcherKey != null ? DispatcherKey.GetHashCode() : 0) * 397 ^ (ClientId != null ? ClientId.GetHashCode() : 0);
        }
    }

    public static bool operator ==(ClientKey<T> left, ClientKey<T> right)
    {
        return Equals(left, right);
    }

    public static bool operator !=(ClientKey<T> left, ClientKey<T> right)
    {
        return !Equals(left, right);
    }
}
