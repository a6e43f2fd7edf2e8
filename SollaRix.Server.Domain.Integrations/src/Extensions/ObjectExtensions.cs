/*
 * Adds a fluent null guard: ThrowNotFoundForRefIfNull returns the value unchanged, or throws an
 * Exception naming the type and the Ref serialized with the application's JSON options.
 */
using SollaRix.Server.Domain.Integrations.Contract.References;
using SollaRix.Server.Utils.Common.Json;

namespace SollaRix.Server.Domain.Integrations.Extensions;

public static class ObjectExtensions
{
    public static T ThrowNotFoundForRefIfNull<T>(this T obj, Ref r)
    {
        if (obj == null)
        {
            throw new Exception(typeof(T).Name + " was not found for id " + r.SerializeObjectWithApplicationOptions());
        }

        return obj;
    }
}
