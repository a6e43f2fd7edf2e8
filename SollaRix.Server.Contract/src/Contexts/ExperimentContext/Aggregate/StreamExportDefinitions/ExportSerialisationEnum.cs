/*
 * Output format of a stream export, CSV or JSON, serialized by name.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace SollaRix.Server.Contract.Contexts.ExperimentContext.Aggregate.StreamExportDefinitions;

[JsonConverter(typeof(StringEnumConverter))]
public enum ExportSerialisationEnum { Csv, Json }
