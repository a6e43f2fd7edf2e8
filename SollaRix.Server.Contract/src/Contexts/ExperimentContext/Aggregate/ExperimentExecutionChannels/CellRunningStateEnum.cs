/*
 * Running phases of a cell, from Starting to Finished, carried in JSON by name.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace SollaRix.Server.Contract.Contexts.ExperimentContext.Aggregate.ExperimentExecutionChannels;

[JsonConverter(typeof(StringEnumConverter))]
public enum CellRunningStateEnum
{
	Starting,
	Started,
	Stopping,
	Finished
}
