/*
 * Current range choices with AutoRange at 0 and then fixed ranges from smallest to largest,
 * serialised by name.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace SollaRix.Server.Contract.Contexts.ExperimentContext.Aggregate.Composer
{
    [JsonConverter(typeof(StringEnumConverter))]
    public enum CurrentRangeEnum
    {
        AutoRange,
        MicroAmpere100,
        MilliAmpere1,
        MilliAmpere10,
        MilliAmpere100,
    }
}
