/*
 * Bandwidth choices that Json.NET reads and writes as their names, not numbers, through
 * StringEnumConverter.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace SollaRix.Server.Contract.Contexts.ExperimentContext.Aggregate.Composer
{
    [JsonConverter(typeof(StringEnumConverter))]
    public enum BandwidthEnum
    {
        Slow,
        Medium,
        Fast
    }
}
