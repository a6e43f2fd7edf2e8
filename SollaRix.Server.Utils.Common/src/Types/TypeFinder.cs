using System.Collections.Concurrent;
using System.Reflection;
using SollaRix.Server.Utils.Common.Extensions;
using SollaRix.Server.Utils.Common.Integration;

namespace SollaRix.Server.Utils.Common.Types;

/// <summary>
/// Finds the concrete types of the loaded assemblies that implement <typeparamref name="TInterface"/>
/// by their name or their kebab-case API name, ignoring case.
/// </summary>
public class TypeFinder<TInterface> : ITypeFinder<TInterface>
{
    private readonly ConcurrentDictionary<string, Type> _cache = new(StringComparer.OrdinalIgnoreCase);

    /// <summary>
    /// Any API version.
    /// </summary>
    public Type? FindType(string typeName) => Cached(typeName, typeName, null);

    /// <summary>
    /// Only types of the given API version; a blank version means the internal one.
    /// </summary>
    public Type? FindType(string typeName, string version)
    {
        var resolvedVersion = string.IsNullOrWhiteSpace(version) ? ApiConstants.Internal : version;
        return Cached($"{resolvedVersion}:{typeName}", typeName, resolvedVersion);
    }

    /// <summary>
    /// Only found types are kept, so a type of an assembly loaded later is still found.
    /// </summary>
    private Type? Cached(string key, string typeName, string? version)
    {
        if (_cache.TryGetValue(key, out var cached))
            return cached;
        var type = Find(typeName, version);
        if (type != null)
            _cache[key] = type;
        return type;
    }

    private static Type? Find(string typeName, string? version)
    {
        var matches = AppDomain.CurrentDomain.GetAssemblies()
            .SelectMany(LoadableTypes)
            .Where(type => typeof(TInterface).IsAssignableFrom(type) && !type.IsInterface && !type.IsAbstract)
            .Where(type => type.Name.Equals(typeName, StringComparison.OrdinalIgnoreCase) || type.ToSwaggerName().Equals(typeName.ToKebabCase(), StringComparison.OrdinalIgnoreCase))
            .Where(type => version == null || type.IsTypeForApiVersion(version))
            .Distinct()
            .ToArray();

        if (matches.Length > 1)
        {
            throw new Exception($"Multiple {typeof(TInterface).Name} types found for {typeName}: {string.Join(", ", matches.Select(m => m.FullName))}");
        }

        return matches.FirstOrDefault();
    }

    private static IEnumerable<Type> LoadableTypes(Assembly assembly)
    {
        try
        {
            return assembly.GetTypes();
        }
        catch (ReflectionTypeLoadException e)
        {
            return e.Types.OfType<Type>();
        }
    }
}
