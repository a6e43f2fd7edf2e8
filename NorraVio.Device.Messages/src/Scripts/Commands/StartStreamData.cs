using NorraVio.Device.Messages.Other;

namespace NorraVio.Device.Messages.Scripts.Commands;

/// <summary>
/// Asks the controller ControllerId to stream the lines of one output file of a script execution, starting at
/// Position.
/// </summary>
public record StartStreamData(Guid ControllerId, ScriptExecutionId ScriptExecutionId, string FileName, long Position) : IControllerRequest;

/// <summary>
/// One item of such a stream: a data line, or an event such as the end of the file.
/// </summary>
public record StreamDataResultItem
{
    public required ScriptExecutionId ScriptExecutionId { get; set; }
    public required string FileName { get; set; }
    public NewExportDataDto? Data { get; set; }
    public StreamDataResultEvent? Event { get; set; }
}
