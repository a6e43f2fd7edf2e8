/*
 * Comparison direction, written to JSON by member name through StringEnumConverter.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace SollaRix.Server.Contract.Contexts.ExperimentContext.Aggregate.Composer
{
    [JsonConverter(typeof(StringEnumConverter))]
    public enum CompareEnum
    {
        BiggerThan,
        LessThan
    }
}
