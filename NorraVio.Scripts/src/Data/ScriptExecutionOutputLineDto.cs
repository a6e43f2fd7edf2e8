/*
 * One output line of a script execution's file: its file and line position, values keyed by string
 * and the header output it belongs to.
 */
using NorraVio.Core.Message;
using NorraVio.Persistance.Models;

namespace NorraVio.Scripts.Data;

public record struct ScriptExecutionOutputLineDto
{
    public required ScriptExecutionId ScriptExecutionId { get; init; }
    public required string FileName { get; init; }
    public required long LineNumber { get; init; }
    /// <summary>
    /// Stays settable after construction, as does Header.
    /// </summary>
    public required bool Record { get; set; }
    public required Dictionary<string, string> Values { get; init; }
    public required ScriptExecutionOutput Header { get; set; }
}
