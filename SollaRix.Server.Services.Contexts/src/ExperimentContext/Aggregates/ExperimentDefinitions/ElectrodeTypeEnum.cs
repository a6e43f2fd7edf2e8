/*
 * Names the two electrodes; Newtonsoft writes them as the strings Electrode1 and Electrode2, not
 * as numbers.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.ExperimentDefinitions;

[JsonConverter(typeof(StringEnumConverter))]
public enum ElectrodeTypeEnum
{
    Electrode1,
    Electrode2
}
