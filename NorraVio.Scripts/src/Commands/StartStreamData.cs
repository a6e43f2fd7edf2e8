/*
 * Describes a request to begin streaming a named file from a given position for one script
 * execution, and the result items that return data or an event.
 */
using NorraVio.Core.Actors;
using NorraVio.Core.Message;
using NorraVio.Scripts.Dtos;
using NorraVio.Scripts.Messages;
using System.Text.Json;
using System.Text.Json.Serialization;

namespace NorraVio.Scripts.Commands;

public record StartStreamData(ScriptExecutionId ScriptExecutionId, string FileName, long Position) : IControllerRequest, IScriptExecutionSpecificMessage
{
    /// <summary>
    /// Excluded from JSON, so this value never travels in the serialized payload.
    /// </summary>
    [JsonIgnore]
    public string? NetworkConnectionId { get; set; }
}


public record StreamDataResultItem
{
    public required ScriptExecutionId ScriptExecutionId { get; set; }
    public required string FileName { get; set; }
    /// <summary>
    /// Data and Event are both nullable, and nothing here requires either one to be set.
    /// </summary>
    public NewExportDataDto? Data { get; set; }
    public StreamDataResultEvent? Event { get; set; }
}
