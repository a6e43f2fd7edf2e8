/*
 * Marks a voltage value as absolute or relative; JSON carries it by name.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace SollaRix.Server.Contract.Contexts.ExperimentContext.Aggregate.Composer;

[JsonConverter(typeof(StringEnumConverter))]
public enum VoltageValueTypeEnum { Absolute, Relative }
