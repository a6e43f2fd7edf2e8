using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace SollaRix.Server.Contract.Contexts.ExperimentContext.Aggregate.Composer;

/// <summary>
/// Serialized by name, so renaming a member breaks stored or exchanged JSON.
/// </summary>
[JsonConverter(typeof(StringEnumConverter))]
public enum ElectrodeTypeEnum
{
	Undefined = 0,
	Electrode1 = 1,
	Electrode2 = 2,
	ElectrodeR = 3,
	/// <summary>
	/// All sits apart at 99, so electrode numbers can grow without reaching it.
	/// </summary>
	All = 99 // Am meisten Sinn macht nur Electrode1 oder Electrode2
}
