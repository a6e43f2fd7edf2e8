/*
 * SI prefixes that JSON carries by name; each value is the scale magnitude, negative for prefixes
 * below one.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace SollaRix.Server.Contract.Contexts.ExperimentContext.Aggregate.Composer;

[JsonConverter(typeof(StringEnumConverter))]
public enum SiPrefixEnum
{
	Undefined = 0,
	Kilo = 1000,
	None = 1,
	Milli = -1000,
	Micro = -1000000,
	Nano = -1000000000
}
