/*
 * Execution states of a cell, serialized by name, so renaming a member changes the JSON that is
 * stored or sent.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace SollaRix.Server.Contract.Contexts.ExperimentContext.Aggregate.ExperimentExecutionChannels;

[JsonConverter(typeof(StringEnumConverter))]
public enum CellExecutionStateEnum
{
	Idle,
	StartingWithReset,
	StartingWithScript,
	Finishing,
	Stopping,
	Aborting,
	ScriptRunning,
	UnrecoverableError
}
