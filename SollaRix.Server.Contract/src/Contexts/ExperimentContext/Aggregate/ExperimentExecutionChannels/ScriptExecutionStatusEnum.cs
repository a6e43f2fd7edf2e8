/*
 * Status of a script run, written to JSON by name.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace SollaRix.Server.Contract.Contexts.ExperimentContext.Aggregate.ExperimentExecutionChannels;

[JsonConverter(typeof(StringEnumConverter))]
public enum ScriptExecutionStatusEnum
{
	Waiting,
	PrepareForStart,
	Started,
	/// <summary>
	/// The explicit 4 skips 3, which makes Aborted 5 and Stopped 6.
	/// </summary>
	Ended = 4,
	Aborted,
	Stopped
}
