/*
 * Mode of a composer step: off, galvanostat or potentiostat, serialized by name.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace SollaRix.Server.Contract.Contexts.ExperimentContext.Aggregate.ExperimentExecutionChannels;

[JsonConverter(typeof(StringEnumConverter))]
public enum ComposerStepModeEnum
{
	Off, Galvanostat, Potentiostat
}
