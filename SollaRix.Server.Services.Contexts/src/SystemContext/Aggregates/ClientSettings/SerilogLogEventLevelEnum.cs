/*
 * Lists log event levels from Verbose at 0 to Fatal at 5, ascending by severity. Newtonsoft.Json
 * writes them as names, so Warning appears as "Warning" and not 3.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace SollaRix.Server.Services.Contexts.SystemContext.Aggregates.ClientSettings;

[JsonConverter(typeof(StringEnumConverter))]
public enum SerilogLogEventLevelEnum
{
    Verbose = 0,
    Debug = 1,
    Information = 2,
    Warning = 3,
    Error = 4,
    Fatal = 5
}
