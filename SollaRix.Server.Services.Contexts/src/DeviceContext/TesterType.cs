/*
 * Tester kinds, serialized by Json.NET as their names; Unknown is the default value.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace SollaRix.Server.Services.Contexts.DeviceContext
{
    [JsonConverter(typeof(StringEnumConverter))]
    public enum TesterType
    {
        Unknown,
        I16,
        X,
        Test,
    }
}
