/*
 * How a current value is given, absolute or relative, serialised to JSON by member name.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace SollaRix.Server.Contract.Contexts.ExperimentContext.Aggregate.Composer
{
    [JsonConverter(typeof(StringEnumConverter))]
    public enum CurrentValueTypeEnum
    {
        Absolute,
        Relative,
        RelativeElectrode1,
        RelativeElectrode2,
    }
}
