using NorraVio.Device.Messages.Other;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;

namespace SollaRix.Server.PatTester.Controller;

/// <summary>
/// Provides methods to resolve DTO types by their names using a lazily populated cache.
/// </summary>
public static class Dtos {

    private static readonly IDictionary<string, Type> Types = new ConcurrentDictionary<string, Type>();
    private static bool _initialized = false;

    private static void InitTypes() {
        // Only concrete classes implementing IDto from the assembly that declares IDto are
        // registered, keyed by simple name, so two such types sharing a name leave only the last
        // one found.
        foreach(var t in typeof(IDto).Assembly.GetTypes().Where(type => type.IsAssignableTo(typeof(IDto)) && !type.IsAbstract && !type.IsInterface).ToArray()) {
            Types[t.Name] = t;
        }
        _initialized = true;
    }

    /// <summary>
    /// Gets the DTO type based on its name.
    /// </summary>
    /// <param name="name">The name of the DTO type to retrieve.</param>
    /// <returns>The <see cref="Type"/> associated with the given DTO name.</returns>
    /// <exception cref="ArgumentException">Thrown when no DTO type is found with the specified name.</exception>
    public static Type Get(string name) {
        // The lock makes the scan run once even under concurrent first calls; later lookups read
        // the concurrent dictionary outside the lock.
        lock(Types) {
            if(!_initialized) {
                InitTypes();
            }
        }
        if(Types.TryGetValue(name, out Type? result)) {
            return result;
        }
        // Unknown names, including names of abstract or interface types, fail here rather than
        // returning null.
        throw new ArgumentException($"No DTO type found with name '{name}'", nameof(name));
    }


}
