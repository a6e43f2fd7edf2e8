/*
 * Commands for a cell's execution, sent as names in JSON. ErrorOccured keeps that spelling because
 * the name is the serialized text.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace SollaRix.Server.Contract.Contexts.ExperimentContext.Aggregate.ExperimentExecutionChannels;

[JsonConverter(typeof(StringEnumConverter))]
public enum CellExecutionCommandEnum
{
	StartScript,
	Stop,
	Finish,
	Abort,
	ErrorOccured,
	ScriptStartedByChannel,
	ResetByChannel
}
