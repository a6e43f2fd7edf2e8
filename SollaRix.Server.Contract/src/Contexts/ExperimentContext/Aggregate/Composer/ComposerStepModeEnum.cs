/*
 * Step control mode with explicit values 0 to 2, serialised by name through StringEnumConverter.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace SollaRix.Server.Contract.Contexts.ExperimentContext.Aggregate.Composer
{
    [JsonConverter(typeof(StringEnumConverter))]
    public enum ComposerStepModeEnum
    {
        Off = 0,
        Galvanostat = 1,
        Potentiostat = 2,
    }
}
