/*
 * Resolves request type names to types. On first lookup it scans every loaded assembly for types
 * implementing IControllerRequest and caches them by simple name. Assemblies loaded afterwards
 * aren't scanned, and when two types share a name the last one scanned wins.
 */
namespace NorraVio.Core.Actors.TypeFinder
{
    public static class QueryTypeFinder
    {
        private static Dictionary<string, Type>? _queryTypes;

        private static void CacheQueryTypes()
        {
            Dictionary<string, Type> queryTypes = [];

            foreach (var assembly in AppDomain.CurrentDomain.GetAssemblies())
            {
                foreach (var type in assembly.GetTypes())
                {
                    if (type.GetInterfaces().Contains(typeof(IControllerRequest)))
                    {
                        queryTypes[type.Name] = type;
                    }
                }
            }

            _queryTypes = queryTypes;
        }

        public static Type? GetQueryTypeByName(string typeName)
        {
            if (_queryTypes == null)
            {
                CacheQueryTypes();
            }

            return _queryTypes!.TryGetValue(typeName, out var t) ? t : null;
        }
    }
}
