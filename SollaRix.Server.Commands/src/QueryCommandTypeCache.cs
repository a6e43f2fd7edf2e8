/*
 * Resolves a command or query Type from a name and an optional API version by scanning every
 * loaded assembly, then caches the result. A type matches when it is a non-interface ICommand, or
 * a non-interface implementer of IQuery<T>, whose name or Swagger name equals the requested name,
 * and which IsTypeForApiVersion accepts for the version. Exactly one match is required; finding
 * none or several throws.
 */
using SollaRix.Server.Commands.Contract;
using SollaRix.Server.Utils.Common.CQRS;
using SollaRix.Server.Utils.Common.Extensions;
using SollaRix.Server.Utils.Common.Integration;
using System.Collections.Concurrent;
using System.Reflection;

namespace SollaRix.Server.Commands;

/// <summary>
/// Holds cache of command/query type names
/// </summary>
public static class QueryCommandTypeCache
{
    public static Type GetCommandTypeByName(string typeName, string? version = null)
    {
        // A null, empty or whitespace version becomes "internal", so all of those forms share one
        // cache entry.
        var resolvedVersion = String.IsNullOrWhiteSpace(version) ? "internal" : version;
        // The key joins the version and the kebab-case name, and the dictionary ignores case, so
        // names that differ only in case reuse one lookup.
        var cacheKey = $"{resolvedVersion}:{typeName.ToKebabCase()}";
        
        // If the factory throws, ConcurrentDictionary stores nothing, so a later call for the same
        // name scans the assemblies again; concurrent first calls may each run the scan.
        return CommandTypes.GetOrAdd(cacheKey, _ =>
        {
            var commandType = AppDomain.CurrentDomain.GetAssemblies()
                .SelectMany(assembly => assembly.GetTypes())
                .Where(type => typeof(ICommand).IsAssignableFrom(type) && type.IsInterface == false)
                .Where(type => type.Name.Equals(typeName, StringComparison.OrdinalIgnoreCase) || type.ToSwaggerName().Equals(typeName.ToKebabCase(), StringComparison.OrdinalIgnoreCase))
                .Where(type => type.IsTypeForApiVersion(resolvedVersion))
                .ToArray();

            if (commandType.Length == 0)
            {
                throw new Exception($"{typeName} was not found as {nameof(ICommand)} for version {resolvedVersion}");
            }
            
            if (commandType.Length > 1)
            {
                throw new Exception($"Multiple {nameof(ICommand)} types found for {typeName} and version {resolvedVersion}");
            }

            return commandType[0];
        });
    }

    public static Type GetQueryTypeByName(string typeName, string? version = null)
    {
        var resolvedVersion = String.IsNullOrWhiteSpace(version) ? "internal" : version;
        var cacheKey = $"{resolvedVersion}:{typeName.ToKebabCase()}";
        
        // Queries use the same dictionary and the same key format as commands.
        return CommandTypes.GetOrAdd(cacheKey, _ =>
        {
            var queryType = AppDomain.CurrentDomain.GetAssemblies()
                .SelectMany(assembly => assembly.GetTypes())
                .Where(type => type.GetInterfaces().Any(i => i.IsGenericType && i.GetGenericTypeDefinition() == typeof(IQuery<>)) && type.IsInterface == false)
                .Where(type => type.Name.Equals(typeName, StringComparison.OrdinalIgnoreCase) || type.Name.ToSwaggerName().Equals(typeName, StringComparison.OrdinalIgnoreCase))
                .Where(type => type.IsTypeForApiVersion(resolvedVersion))
                .ToArray();

            if (queryType.Length == 0)
            {
                throw new Exception($"{typeName} was not found as query for version {resolvedVersion}");
            }
            
            if (queryType.Length > 1)
            {
                throw new Exception($"Multiple query types found for {typeName} and version {resolvedVersion}");
            }
            
            return queryType[0];
        });
    }

    private static ConcurrentDictionary<string, Type> CommandTypes { get; } = new ConcurrentDictionary<string, Type>(StringComparer.OrdinalIgnoreCase);
}
