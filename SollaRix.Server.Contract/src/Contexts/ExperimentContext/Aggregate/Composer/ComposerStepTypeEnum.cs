/*
 * Step kinds with explicit values 0 to 6 and CustomScript at 99, serialised to JSON by name; the
 * explicit numbers keep stored values stable when members are added.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace SollaRix.Server.Contract.Contexts.ExperimentContext.Aggregate.Composer
{
    [JsonConverter(typeof(StringEnumConverter))]
    public enum ComposerStepTypeEnum
    {
        Off = 0,
        ConstantVoltage = 1,
        ConstantCurrent = 2,
        OpenCircuitVoltage = 3,
        VoltageScan = 4,
        PotentiostaticElectricalImpedanceSpectroscopy = 5,
        GalvanostaticElectricalImpedanceSpectroscopy = 6,
        CustomScript = 99
    }
}
