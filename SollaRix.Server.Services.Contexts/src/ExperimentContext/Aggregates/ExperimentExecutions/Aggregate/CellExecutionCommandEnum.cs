/*
 * Lists a waiting state, reset and script steps and two error states; Newtonsoft writes each value
 * as its name, so renaming a member changes the serialized data.
 */
namespace SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.ExperimentExecutions.Aggregate;

using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

[JsonConverter(typeof(StringEnumConverter))]
public enum CellExecutionCommandEnum
{
    Waiting,
    StartReset,
    SwitchToResetStarted,
    SwitchToResetFinished,
    StartScript,
    SwitchToScriptStarted,
    SwitchToScriptFinished,
    ErrorOccured,
    UnrecoverableAbort
}
