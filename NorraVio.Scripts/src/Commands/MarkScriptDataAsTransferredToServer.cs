/*
 * Identifies one output file of a script execution, optionally only up to a given line, to be
 * marked as transferred to the server.
 */
using System.Text.Json.Serialization;
using NorraVio.Core.Actors;
using NorraVio.Core.Message;
using NorraVio.Scripts.Messages;

namespace NorraVio.Scripts.Commands;

public record MarkScriptDataAsTransferredToServer(
    ScriptExecutionId ScriptExecutionId,
    string FileName,
    long? UntilLineNumber
) : IControllerRequest, IScriptExecutionSpecificMessage
{
    /// <summary>
    /// Left out of JSON.
    /// </summary>
    [JsonIgnore]
    public string NetworkConnectionId { get; set; }
}
